/*
 * Deletes the launcher's local caches under LocalApplicationData/Inutil_Launcher in three groups:
 * the game catalogue JSON files, the torrent metadata with its cover folders, and everything
 * inside icons. Every delete goes through helpers that log and swallow errors, so one locked file
 * never stops the rest and no method throws.
 */
using System.IO;
using System;

namespace WinIU3_Dalletro_Launcher.Helpers.Cache
{
    public static class CacheHelper
    {
        private static readonly string BaseDir = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "Inutil_Launcher"
        );

        // JSON/JSONL: steam_cache.json, pcgame_cache.json, epic_cache.json
        // Media cover: cache/torrents_cache.json + cache/piratebay_covers/
        public static void ClearCacheJuegos()
        {
            // JSON/JSONL: steam_cache.json, pcgame_cache.json, epic_cache.json
            DeleteFileSafe(Path.Combine(BaseDir, "steam_cache.json"));
            DeleteFileSafe(Path.Combine(BaseDir, "pcgame_cache.json"));
            DeleteFileSafe(Path.Combine(BaseDir, "epic_cache.json"));
        }

        public static void ClearCacheInfoTorrents()
        {
            var torrentsCachePath = Path.Combine(BaseDir, "cache", "torrents_cache.json");
            DeleteFileSafe(torrentsCachePath);

            // También borrar la carpeta de imagenes de TPB (ideal para "cache" general)
            DeleteDirectorySafe(Path.Combine(BaseDir, "cache", "piratebay_covers"));

            // Cache V2 LiveSearch (metadata + media)
            DeleteFileSafe(Path.Combine(BaseDir, "cache", "torrents_v2_cache.json"));
            DeleteDirectorySafe(Path.Combine(BaseDir, "cache", "torrents_v2_media"));
        }

        public static void ClearCacheIconos()
        {
            var iconsBase = Path.Combine(BaseDir, "icons");
            // There is nothing to clear when the folder is missing. The icons folder itself is
            // always kept; only its contents are removed.
            if (!Directory.Exists(iconsBase)) return;

            // Subfolders are removed recursively before the loose files. This try covers the
            // listing calls, which the per-item helpers do not.
            try
            {
                // Borrar carpetas completas (steam_icons, pcgame_media, clan_logos, etc.)
                foreach (var dir in Directory.GetDirectories(iconsBase))
                    DeleteDirectorySafe(dir);

                // Borrar archivos sueltos dentro de /icons (imagenes comunes)
                foreach (var file in Directory.GetFiles(iconsBase))
                    DeleteFileSafe(file);
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error limpiando cache iconos: " + ex.Message);
            }
        }

        /// <summary>
        /// Checking existence first makes a missing path a silent no-op; any other failure, such as
        /// a file in use, is only logged.
        /// </summary>
        private static void DeleteFileSafe(string path)
        {
            try { if (File.Exists(path)) File.Delete(path); }
            catch (Exception ex) { Console.WriteLine($"⚠ No se pudo borrar archivo {path}: {ex.Message}"); }
        }

        private static void DeleteDirectorySafe(string path)
        {
            try { if (Directory.Exists(path)) Directory.Delete(path, recursive: true); }
            catch (Exception ex) { Console.WriteLine($"⚠ No se pudo borrar carpeta {path}: {ex.Message}"); }
        }
    }
}
