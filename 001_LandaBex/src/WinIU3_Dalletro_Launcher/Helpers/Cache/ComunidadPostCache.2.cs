/*
 * Remembers the last seen post id, comment id and check time in comunidad.json under the launcher
 * cache folder. Load returns defaults (zeros and DateTime.MinValue) when the file is missing,
 * unreadable or holds null JSON, and Save ignores write errors.
 */
using System;
using System.Text.Json;
using System.IO;

namespace WinIU3_Dalletro_Launcher.Helpers.Cache
{
    public sealed class ComunidadPostCache
    {
        public long LastPostId { get; set; }
        public long LastComentarioId { get; set; }
        public DateTime LastCheckUtc { get; set; }

        private static readonly string CacheFolder =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                         "Bribedex_Launcher", "cache");

        private static readonly string CacheFile =
            Path.Combine(CacheFolder, "comunidad.json");

        /// <summary>
        /// Any read or parse failure is swallowed, so callers cannot tell a fresh install from a
        /// corrupt file.
        /// </summary>
        public static ComunidadPostCache Load()
        {
            try
            {
                if (!File.Exists(CacheFile))
                    return new ComunidadPostCache();

                var json = File.ReadAllText(CacheFile);
                return JsonSerializer.Deserialize<ComunidadPostCache>(json) ?? new ComunidadPostCache();
            }
            catch
            {
                return new ComunidadPostCache();
            }
        }

        public void Save()
        {
            try
            {
                Directory.CreateDirectory(CacheFolder);
                // Serializes the three public properties; the static path fields are not written.
                File.WriteAllText(CacheFile, JsonSerializer.Serialize(this));
            }
            catch
            {
            }
        }
    }
}
