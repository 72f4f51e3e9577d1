/*
 * Packs a .torrent file for sharing. FromFileAsync reads the whole file, stores it as base64,
 * takes the file name without extension as Id and adds a SHA-256 digest. Title, ImageBase64 and
 * Share keep their defaults for the caller to fill.
 */
namespace LandaBex.Models;

using System.IO;
using System.Security.Cryptography;

public class SharedTorrentMetadata
{
    public string Id { get; set; } = "";
    public string TorrentBase64 { get; set; } = "";
    public string Sha256 { get; set; } = "";

    public string Title { get; set; } = "";
    public string ImageBase64 { get; set; } = "";
    public bool Share { get; set; } = false;

    public static async Task<SharedTorrentMetadata> FromFileAsync(string torrentPath)
    {
        // A missing path throws FileNotFoundException before anything is read.
        if (!File.Exists(torrentPath))
            throw new FileNotFoundException("Archivo .torrent no encontrado", torrentPath);

        byte[] bytes = await File.ReadAllBytesAsync(torrentPath);

        var metadata = new SharedTorrentMetadata
        {
            Id = Path.GetFileNameWithoutExtension(torrentPath),
            TorrentBase64 = Convert.ToBase64String(bytes),
            Sha256 = ComputeSHA256(bytes),
        };

        return metadata;
    }

    private static string ComputeSHA256(byte[] data)
    {
        using var sha = SHA256.Create();
        // BitConverter yields "AB-CD-...". Removing the dashes and lowercasing gives 64 lowercase
        // hex characters.
        return BitConverter.ToString(sha.ComputeHash(data)).Replace("-", "").ToLower();
    }
}
