/*
 * Keeps a disk cache of the simple server list in a JSON file under the user's local application
 * data. `SaveAsync` writes the list together with the current UTC time. `TryGetAsync` reads it
 * back only while that time is at most ten minutes old. Every failure (missing file, bad JSON, I/O
 * error) yields null or a silent no-op, so callers treat null as "fetch from the backend and then
 * save".
 */
using LandaBex.Domain;
using LandaBex.Models.Servidores;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace LandaBex.Helpers.Cache
{
    public static class ServidoresCacheHelper
    {
        /// <summary>
        /// Resolved once per process under LocalApplicationData; `SaveAsync` creates the folder
        /// when needed.
        /// </summary>
        private static readonly string CacheDir =
            Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "InutilLauncher",
                "cache"
            );

        private static readonly string CacheFile =
            Path.Combine(CacheDir, "servidores_simple.json");

        // Cache caducado tras 10 minutos
        private static readonly TimeSpan CacheDuration = TimeSpan.FromMinutes(10);

        // ---------------------------------------------------------------
        // LEER CACHÉ SI EXISTE Y ES VÁLIDA
        // ---------------------------------------------------------------
        public static async Task<List<ServidorSimpleDto>?> TryGetAsync()
        {
            try
            {
                if (!File.Exists(CacheFile))
                    return null;

                string json = await File.ReadAllTextAsync(CacheFile);
                var cache = JsonSerializer.Deserialize<ServidoresSimpleCache>(json);

                if (cache == null)
                    return null;

                // Expiró → Cargar desde backend
                var age = DateTime.UtcNow - cache.UltimaActualizacion;
                // Saved at 12:00 UTC: a read at 12:10 (age exactly 10 min) still returns the list,
                // while a read at 12:11 returns null. The comparison is strict greater-than.
                if (age > CacheDuration)
                    return null;

                // The list may be empty or null if that is what was saved; only the age is
                // checked.
                return cache.Servidores;
            }
            catch (Exception ex)
            {
                // Corrupt or unreadable cache is logged to the console and reported as a miss
                // rather than thrown.
                Console.WriteLine("❌ Error leyendo cache servidores: " + ex.Message);
                return null;
            }
        }

        // ---------------------------------------------------------------
        // GUARDAR CACHÉ EN DISCO
        // ---------------------------------------------------------------
        public static async Task SaveAsync(List<ServidorSimpleDto> servidores)
        {
            try
            {
                if (!Directory.Exists(CacheDir))
                    Directory.CreateDirectory(CacheDir);

                // The timestamp is the write time, so each save restarts the ten-minute window.
                var cache = new ServidoresSimpleCache
                {
                    UltimaActualizacion = DateTime.UtcNow,
                    Servidores = servidores
                };

                string json = JsonSerializer.Serialize(cache, new JsonSerializerOptions
                {
                    WriteIndented = true
                });

                // Overwrites the whole file; the previous cache is replaced, not merged.
                await File.WriteAllTextAsync(CacheFile, json);
            }
            catch (Exception ex)
            {
                // A failed save is logged and swallowed, so the caller is never told the cache was
                // not written.
                Console.WriteLine("❌ Error guardando cache servidores: " + ex.Message);
            }
        }
    }
}
