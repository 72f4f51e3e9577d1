/*
 * Caches the IGDB game sheet (TorrentV2GameInfo) of the home page's Torrent V2 view per title key,
 * in memory and in one JSON file under LocalApplicationData. A title not yet cached is looked up in
 * IGDB once and saved; a title IGDB does not know is not cached.
 */
using LandaBex.Helpers;
using LandaBex.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace LandaBex.Services.Torrents
{
    public static class TorrentV2CacheService
    {
        private static readonly string CachePath =
            Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Inutil_Launcher", "cache", "torrents_v2_cache.json"
            );

        private static Dictionary<string, TorrentV2GameInfo> _memoryCache;
        private static readonly object _lock = new();

        /// <summary>
        /// Clave de un título: minúsculas, letras y números separados por guiones
        /// ("The Witcher 3: Wild Hunt" → "the-witcher-3-wild-hunt").
        /// </summary>
        public static string BuildKey(string titulo)
            => string.Join("-", Regex.Split((titulo ?? "").ToLowerInvariant(), @"[^\p{L}\p{N}]+").Where(p => p.Length > 0));

        public static async Task<TorrentV2GameInfo?> GetOrLoadAsync(string titulo)
        {
            var key = BuildKey(titulo);
            if (key.Length == 0)
                return null;

            lock (_lock)
            {
                if (Cache().TryGetValue(key, out var cached))
                    return cached;
            }

            var info = await IGDBService.GetGameMetadataAsync(titulo);
            if (info == null)
                return null;

            info.CacheKey = key;
            info.CachedAt = DateTime.UtcNow;
            lock (_lock)
            {
                Cache()[key] = info;
                Directory.CreateDirectory(Path.GetDirectoryName(CachePath)!);
                File.WriteAllText(CachePath, JsonSerializer.Serialize(Cache().Values.ToList(), new JsonSerializerOptions { WriteIndented = true }));
            }
            return info;
        }

        // Se lee del disco la primera vez; un archivo dañado deja la caché vacía.
        private static Dictionary<string, TorrentV2GameInfo> Cache()
        {
            if (_memoryCache != null)
                return _memoryCache;

            _memoryCache = new Dictionary<string, TorrentV2GameInfo>();
            try
            {
                if (File.Exists(CachePath))
                    foreach (var i in JsonSerializer.Deserialize<List<TorrentV2GameInfo>>(File.ReadAllText(CachePath)) ?? new())
                        _memoryCache[i.CacheKey] = i;
            }
            catch
            {
                _memoryCache.Clear();
            }
            return _memoryCache;
        }
    }
}
