/*
 * Packs a local .torrent file for sharing: the file's bytes as Base64, their SHA-256 hex digest,
 * an id, title, Base64 image and a share flag. FromFileAsync fills the id, content and hash from
 * disk, leaving the title, image and share flag to the caller.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace LandaBex.Models
{
    public class SharedTorrentMetadata
    {
        public string Id { get; set; } = "";
        public string TorrentBase64 { get; set; } = "";
        public string Sha256 { get; set; } = "";
        public string Title { get; set; } = "";
        public string ImageBase64 { get; set; } = "";
        public bool Share { get; set; } = false;

        // 🔧 Calcula automáticamente el .torrent desde un archivo local
        public static async Task<SharedTorrentMetadata> FromFileAsync(string torrentPath)
        {
            // Fails early with a FileNotFoundException carrying the path, before any read.
            if (!File.Exists(torrentPath))
                throw new FileNotFoundException("Archivo .torrent no encontrado", torrentPath);

            byte[] bytes = await File.ReadAllBytesAsync(torrentPath);
            // The id is the file name without extension, e.g. game.torrent gives game.
            var metadata = new SharedTorrentMetadata
            {
                Id = Path.GetFileNameWithoutExtension(torrentPath),
                TorrentBase64 = Convert.ToBase64String(bytes),
                Sha256 = ComputeSHA256(bytes)
            };
            return metadata;
        }

        // Helper local para calcular SHA-256
        private static string ComputeSHA256(byte[] data)
        {
            using var sha = SHA256.Create();
            var hash = sha.ComputeHash(data);
            // BitConverter yields dash-separated uppercase hex pairs; removing the dashes and
            // lowercasing gives a 64-character lowercase digest.
            return BitConverter.ToString(hash).Replace("-", "").ToLower();
        }
    }
}
