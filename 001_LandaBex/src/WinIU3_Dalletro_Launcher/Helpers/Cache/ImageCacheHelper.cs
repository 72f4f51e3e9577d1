/*
 * Keeps images on local disk. GetOrDownloadAsync returns the path of a cached file and downloads
 * the file once if it is absent. CopiarIconosPlataformas copies the bundled platform icons from
 * the app folder into the icons cache. Downloads use one shared HttpClient, and errors are logged
 * rather than thrown.
 */
using System;
using System.IO;
using System.Linq; // <- necesario para Linq.Contains
using System.Net.Http;
using System.Threading.Tasks;

namespace WinIU3_Dalletro_Launcher.Helpers.Cache
{
    public static class ImageCacheHelper
    {
        /// <summary>
        /// Root for downloads: LocalApplicationData/InutilLauncher/cache, with one subfolder per
        /// group of callers.
        /// </summary>
        private static readonly string BaseCacheDir = Path.Combine(
       Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
       "InutilLauncher",
       "cache");

        private static readonly string IconCacheDirPlataformas = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Inutil_Launcher",
                "icons",
                "Plataformas"
            );


        /// <summary>
        /// One static client is reused for every download, so connections are pooled across calls.
        /// </summary>
        private static readonly HttpClient http = new();

        // Compatibilidad: si solo pasas (url, fileName) se guarda en icons/
        public static Task<string?> GetOrDownloadAsync(string remoteUrl, string fileName)
            => GetOrDownloadAsync(remoteUrl, fileName, "icons");

        // Nuevo: permite guardar en una subcarpeta (por ejemplo "pcgame_media")
        public static async Task<string?> GetOrDownloadAsync(string remoteUrl, string fileName, string subfolder)
        {
            try
            {
                // path base: .../InutilLauncher/cache/<subfolder>/<fileName>
                var cacheDir = Path.Combine(BaseCacheDir, subfolder);
                if (!Directory.Exists(cacheDir))
                    Directory.CreateDirectory(cacheDir);

                var localPath = Path.Combine(cacheDir, fileName);

                // ✅ Si existe en cache, devolvemos la ruta
                if (File.Exists(localPath))
                {
                    return localPath;
                }

                // ⬇️ Si no existe, descargamos
                var data = await http.GetByteArrayAsync(remoteUrl);
                await File.WriteAllBytesAsync(localPath, data);

                return localPath;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[ImageCache] Error con {fileName}: {ex.Message}");
                // The result is either a local path or, on failure, the remote URL itself, so
                // callers must accept both as an image source.
                return remoteUrl; // fallback: URL original
            }
        }

        public static void CopiarIconosPlataformas()
        {
            try
            {
                // Carpeta de origen dentro del proyecto (al lado del .exe)
                var assetsDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "Plataformas");

                if (!Directory.Exists(assetsDir))
                {
                    Console.WriteLine($"⚠ No existe la carpeta de plataformas: {assetsDir}");
                    return;
                }

                // Asegura que existe la carpeta destino
                if (!Directory.Exists(IconCacheDirPlataformas))
                    Directory.CreateDirectory(IconCacheDirPlataformas);

                // Copia cada icono que encuentre
                string[] validExt = { ".png", ".jpg", ".jpeg", ".ico" };

                foreach (var file in Directory.GetFiles(assetsDir))
                {
                    // Lower-casing makes the filter ignore case; for example, Logo.PNG yields .png
                    // and is copied.
                    var ext = Path.GetExtension(file).ToLower();
                    if (!validExt.Contains(ext)) continue;

                    var fileName = Path.GetFileName(file);
                    var destPath = Path.Combine(IconCacheDirPlataformas, fileName);

                    // Overwriting keeps repeated calls from failing on files that already exist.
                    // An exception here ends the loop, so the remaining icons are skipped.
                    File.Copy(file, destPath, overwrite: true);
                    Console.WriteLine($"📁 Copiado icono: {fileName}");
                }

                Console.WriteLine("✅ Iconos de plataformas copiados correctamente.");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Error copiando iconos: {ex.Message}");
            }

        }
    }
}
