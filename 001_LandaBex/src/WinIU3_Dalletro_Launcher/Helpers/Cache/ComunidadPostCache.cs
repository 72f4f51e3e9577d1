/*
 * Stores the last seen community post and comment ids and the time of the last check in
 * comunidad.json under the launcher cache folder, read with Load and written with Save.
 */
using System;
using System.IO;
using System.Text.Json;

namespace WinIU3_Dalletro_Launcher.Helpers.Cache
{
    public sealed class ComunidadPostCache
    {
        private static readonly string CacheFolder =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                         "Inutil_Launcher", "cache");

        private static readonly string CacheFile = Path.Combine(CacheFolder, "comunidad.json");

        public long LastPostId { get; set; } = 0;
        public long LastComentarioId { get; set; } = 0;
        public DateTime LastCheckUtc { get; set; } = DateTime.MinValue;

        /// <summary>
        /// A missing file, an unreadable file, bad JSON or a literal null all give a fresh instance
        /// with ids at 0 and LastCheckUtc at DateTime.MinValue, so callers never get null.
        /// </summary>
        public static ComunidadPostCache Load()
        {
            try
            {
                if (!File.Exists(CacheFile))
                    return new ComunidadPostCache();

                string json = File.ReadAllText(CacheFile);
                return JsonSerializer.Deserialize<ComunidadPostCache>(json) ?? new ComunidadPostCache();
            }
            catch
            {
                return new ComunidadPostCache();
            }
        }

        /// <summary>
        /// Creates the folder when needed. Write errors are swallowed, so a failed save gives no
        /// sign.
        /// </summary>
        public void Save()
        {
            try
            {
                Directory.CreateDirectory(CacheFolder);
                File.WriteAllText(CacheFile, JsonSerializer.Serialize(this));
            }
            catch { }
        }
    }
}
