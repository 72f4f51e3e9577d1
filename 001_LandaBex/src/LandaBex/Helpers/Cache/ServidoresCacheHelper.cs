/*
 * Keeps the simple server list as indented JSON stamped with a UTC time and returns it only while
 * it is at most ten minutes old. A missing file, bad JSON or a stale entry all return null, so the
 * caller must fetch fresh data. Read and write errors are printed to the console and otherwise
 * ignored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Text.Json;

using LandaBex.Domain;
using LandaBex.Models.Servidores;

namespace LandaBex.Helpers.Cache;

public static class ServidoresCacheHelper
{
    private static readonly string CacheDir =
        Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "BribedexLauncher",
            "cache"
        );

    private static readonly string CacheFile =
        Path.Combine(CacheDir, "servidores_simple.json");

    private static readonly TimeSpan CacheDuration =
        TimeSpan.FromMinutes(10);

    // 🔹 Leer cache válida
    public static async Task<List<ServidorSimpleDto>?> TryGetAsync()
    {
        try
        {
            if (!File.Exists(CacheFile))
                return null;

            var json = await File.ReadAllTextAsync(CacheFile);
            var cache = JsonSerializer.Deserialize<ServidoresSimpleCache>(json);

            if (cache == null)
                return null;

            // A list saved 9 minutes ago is returned and one saved 11 minutes ago gives null.
            // Exactly 10 minutes still counts as fresh because the test is strictly greater.
            var edad = DateTime.UtcNow - cache.UltimaActualizacion;
            if (edad > CacheDuration)
                return null;

            return cache.Servidores;
        }
        catch (Exception ex)
        {
            Console.WriteLine($"❌ Error leyendo cache servidores: {ex.Message}");
            return null;
        }
    }

    // 🔹 Guardar cache
    public static async Task SaveAsync(List<ServidorSimpleDto> servidores)
    {
        try
        {
            if (!Directory.Exists(CacheDir))
                Directory.CreateDirectory(CacheDir);

            // The timestamp is taken in UTC at save time, matching the UtcNow comparison in
            // TryGetAsync.
            var cache = new ServidoresSimpleCache
            {
                UltimaActualizacion = DateTime.UtcNow,
                Servidores = servidores
            };

            var json = JsonSerializer.Serialize(cache, new JsonSerializerOptions
            {
                WriteIndented = true
            });

            await File.WriteAllTextAsync(CacheFile, json);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"❌ Error guardando cache servidores: {ex.Message}");
        }
    }
}
