/*
 * Deletes cached launcher data under the Bribedex_Launcher folder in local app data, in three
 * groups: the game list JSON files, the torrent info file in the cache subfolder, and everything
 * inside the icons folder. All deletions go through two helpers that skip missing targets and log
 * instead of throwing, so one locked file does not stop the rest.
 */
using System;
using System.Text.Json;
using System.IO;

namespace WinIU3_Dalletro_Launcher.Helpers.Cache
{
    public static class CacheHelper
    {
        private static readonly string BaseDir = Path.Combine(
    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
    "Bribedex_Launcher");

        /// <summary>
        /// Each file is deleted on its own, so a failure on one still lets the next two be tried.
        /// </summary>
        public static void ClearCacheJuegos()
        {
            // Steam cache
            string steamCache = Path.Combine(BaseDir, "steam_cache.json");
            DeleteFileSafe(steamCache);

            // PCGame cache
            string pcGameCache = Path.Combine(BaseDir, "pcgame_cache.json");
            DeleteFileSafe(pcGameCache);

            // Epic cache
            string epicCache = Path.Combine(BaseDir, "epic_cache.json");
            DeleteFileSafe(epicCache);
        }

        public static void ClearCacheInfoTorrents()
        {
            string cacheDir = Path.Combine(BaseDir, "cache");
            string cacheFile = Path.Combine(cacheDir, "torrents_cache.json");
            DeleteFileSafe(cacheFile);
        }

        /// <summary>
        /// Empties the icons folder but keeps the folder itself, including the Plataformas copies
        /// made by ImageCacheHelper. Images downloaded by GetOrDownloadAsync live under
        /// BribedexLauncher\cache and are not touched here.
        /// </summary>
        public static void ClearCacheIconos()
        {
            string cacheDir = Path.Combine(BaseDir, "icons");

            if (!Directory.Exists(cacheDir))
                return;

            // This catch covers listing errors; errors on single entries are already handled
            // inside the helpers.
            try
            {
                // Borra subcarpetas (juegos)
                foreach (var dir in Directory.GetDirectories(cacheDir))
                    DeleteDirectorySafe(dir);

                // Borra archivos sueltos si los hay
                foreach (var file in Directory.GetFiles(cacheDir))
                    DeleteFileSafe(file);
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error limpiando cache iconos: " + ex.Message);
            }
        }

        private static void DeleteFileSafe(string path)
        {
            try
            {
                if (File.Exists(path))
                    File.Delete(path);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"⚠ No se pudo borrar archivo {path}: {ex.Message}");
            }
        }

        /// <summary>
        /// A recursive delete removes a whole per-game folder together with its contents.
        /// </summary>
        private static void DeleteDirectorySafe(string path)
        {
            try
            {
                if (Directory.Exists(path))
                    Directory.Delete(path, recursive: true);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"⚠ No se pudo borrar carpeta {path}: {ex.Message}");
            }
        }
    }
}
