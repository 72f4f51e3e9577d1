/*
 * Keeps local copies of images. GetOrDownloadAsync downloads a URL once into a subfolder of
 * BribedexLauncher\cache and returns the local path. CopiarIconosPlataformas copies bundled
 * platform icons into Bribedex_Launcher\icons\Plataformas, so the two methods write under
 * differently spelled base folders.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.IO;
using System.Threading.Tasks;

namespace WinIU3_Dalletro_Launcher.Helpers.Cache
{
    public static class ImageCacheHelper
    {
        /// <summary>
        /// Spelled without the underscore, so it differs from the Bribedex_Launcher folder that
        /// CacheHelper clears.
        /// </summary>
        private static readonly string BaseCacheDir = Path.Combine(
    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
    "BribedexLauncher",
    "cache"
);

        private static readonly string IconCacheDirPlataformas = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "Bribedex_Launcher",
            "icons",
            "Plataformas"
        );

        /// <summary>
        /// One client shared by all downloads, created once for the process lifetime.
        /// </summary>
        private static readonly HttpClient http = new HttpClient();

        /// <summary>
        /// Defaults the subfolder to icons, e.g. fileName a.png resolves to
        /// ...\BribedexLauncher\cache\icons\a.png.
        /// </summary>
        public static Task<string> GetOrDownloadAsync(string remoteUrl, string fileName)
        {
            return GetOrDownloadAsync(remoteUrl, fileName, "icons");
        }

        public static async Task<string> GetOrDownloadAsync(string remoteUrl, string fileName, string subfolder)
        {
            try
            {
                string cacheDir = Path.Combine(BaseCacheDir, subfolder);
                if (!Directory.Exists(cacheDir))
                    Directory.CreateDirectory(cacheDir);

                string localPath = Path.Combine(cacheDir, fileName);

                // Any existing file with that name counts as a cache hit; contents and age are not
                // checked, so a file is never refreshed here.
                if (File.Exists(localPath))
                    return localPath;

                // The whole image is buffered in memory before writing; a non-success HTTP status
                // throws and falls to the catch.
                byte[] data = await http.GetByteArrayAsync(remoteUrl);
                await File.WriteAllBytesAsync(localPath, data);

                return localPath;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[ImageCache] Error con {fileName}: {ex.Message}");
                // Returns the remote URL on any failure, so callers get either a local path or the
                // original address.
                return remoteUrl;
            }
        }


        /// <summary>
        /// Copia los iconos del folder Assets\Plataformas (bundleado con la app)
        /// a la carpeta AppData\Local\Bribedex_Launcher\icons\Plataformas.
        /// </summary>
        public static void CopiarIconosPlataformas()
        {
            try
            {
                string sourceDir = Path.Combine(
                    AppDomain.CurrentDomain.BaseDirectory,
                    "Assets",
                    "Plataformas");

                if (!Directory.Exists(sourceDir))
                {
                    Console.WriteLine($"⚠ No existe la carpeta de plataformas: {sourceDir}");
                    return;
                }

                if (!Directory.Exists(IconCacheDirPlataformas))
                    Directory.CreateDirectory(IconCacheDirPlataformas);

                // Only these extensions are copied; the extension is lowercased first, so .PNG
                // also matches.
                var extensions = new[] { ".png", ".jpg", ".jpeg", ".ico" };


                foreach (var file in Directory.GetFiles(sourceDir))
                {
                    string ext = Path.GetExtension(file).ToLower();
                    if (!extensions.Contains(ext))
                    {
                        continue;
                    }

                    string fileName = Path.GetFileName(file);
                    string destPath = Path.Combine(IconCacheDirPlataformas, fileName);

                    // Siempre sobreescribe (asegura que está la última versión)
                    File.Copy(file, destPath, true);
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
