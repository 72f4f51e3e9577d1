/*
 * Stores downloaded cover images as files under the user's local app data, each named by a SHA-256
 * hash of its key. GetOrDownloadAsync returns an existing non-empty file. Otherwise it downloads
 * to a temporary file and renames it into place. When the download fails or comes back empty it
 * returns the original image URL instead, so callers receive either a local path or the remote
 * address.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Security.Cryptography;
using System.Text;

namespace LandaBex.Helpers.Cache;

public static class PirateBayCoverCacheHelper
{
    private static readonly string CacheDir =
        Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "Bribedex_Launcher",
            "cache",
            "piratebay_covers");

    private static readonly HttpClient Http = new()
    {
        // Sin Referer: NO lo metemos aquí porque no estamos mostrando directamente vía WinUI.
        // Nos sirve para poder descargar la imagen sin que Autoload reviente.
        Timeout = TimeSpan.FromSeconds(15)
    };

    /// <summary>
    /// A zero-length file counts as a miss, so it is downloaded again.
    /// </summary>
    public static string? TryGetCachedPath(string key)
    {
        var path = GetPath(key);
        return File.Exists(path) && new FileInfo(path).Length > 0 ? path : null;
    }

    public static async Task<string?> GetOrDownloadAsync(string key, string imageUrl)
    {
        var cached = TryGetCachedPath(key);
        if (!string.IsNullOrWhiteSpace(cached))
            return cached;

        Directory.CreateDirectory(CacheDir);

        var path = GetPath(key);
        var tempPath = path + ".tmp";

        try
        {
            var bytes = await Http.GetByteArrayAsync(imageUrl);
            if (bytes.Length == 0)
                return imageUrl;

            await File.WriteAllBytesAsync(tempPath, bytes);

            // mover temporal -> final (evita archivos corruptos si se corta por red)
            if (File.Exists(path))
                File.Delete(path);

            // File.Move without overwrite throws when the target exists, hence the delete just
            // before it. A partial download stays in the .tmp file and is never returned.
            File.Move(tempPath, path);

            return path;
        }
        catch
        {
            // si falla, limpiamos temporal y devolvemos la URL como fallback
            TryDelete(tempPath);
            return imageUrl;
        }
    }

    private static string GetPath(string key)
    {
        Directory.CreateDirectory(CacheDir);

        // SIEMPRE JPG: el Autoload interno no revienta
        var fileName = HashKey(key) + ".jpg";
        return Path.Combine(CacheDir, fileName);
    }

    private static string HashKey(string key)
    {
        // key esperado: magnet (o si no hay, title)
        var raw = string.IsNullOrWhiteSpace(key) ? Guid.NewGuid().ToString("N") : key.Trim().ToLowerInvariant();
        // The key is trimmed and lowercased first, so "ABC " and "abc" share one 64-character hex
        // file name. A blank key hashes a new random GUID instead, so its file is never found
        // again by a later call.
        var bytes = SHA256.HashData(Encoding.UTF8.GetBytes(raw));
        return Convert.ToHexString(bytes).ToLowerInvariant();
    }

    private static void TryDelete(string path)
    {
        try { if (File.Exists(path)) File.Delete(path); } catch { }
    }
}
