/*
 * Keeps game metadata items keyed by torrent Id in memory, mirrored to one JSON file under local
 * application data. EnsureLoaded reads that file lazily on the first Get or Save. Save stamps the
 * item, rewrites the whole file and, when ApiClient is set, uploads items not marked FromApi in
 * the background. GetOrLoadAsync and GetOrCreateAsync check the cache first, then the remote API,
 * then a caller-supplied loader, and save whatever they find.
 */
using LandaBex.Domain;
using LandaBex.Models;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using WinIU3_Dalletro_Launcher.Services.Api;

namespace LandaBex.Services.Torrents
{
    /// <summary>
    /// Servicio centralizado de cache basado en archivo JSON local.
    /// </summary>
    public static class TorrentCacheService
    {
        // apiClient debe inyectarse antes de usar el servicio.
        public static GamesMetaDataApiClient ApiClient { get; set; }
        // =====================================================
        // PATHS
        // =====================================================

        private static readonly string CachePath =
            Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Inutil_Launcher",
                "cache",
                "torrents_cache.json"
            );

        // =====================================================
        // MEMORIA
        // =====================================================

        // En memoria siempre manejamos TorrentCacheItem
        private static readonly Dictionary<string, TorrentCacheItem> _memoryCache
            = new();

        /// <summary>
        /// Set before the file is read, so a missing, null or unreadable cache is not retried for
        /// the rest of the process.
        /// </summary>
        private static bool _loaded = false;
        private static readonly object _lock = new();

        // =====================================================
        // LOAD INICIAL
        // =====================================================

        private static void EnsureLoaded()
        {
            if (_loaded) return;

            lock (_lock)
            {
                // Checked again inside the lock so that two threads passing the first check at
                // once still load only once.
                if (_loaded) return;
                _loaded = true;

                string folder = Path.GetDirectoryName(CachePath)!;

                if (!Directory.Exists(folder))
                    Directory.CreateDirectory(folder);

                if (!File.Exists(CachePath))
                    return;

                try
                {
                    string json = File.ReadAllText(CachePath);
                    var list = JsonSerializer
                        .Deserialize<List<TorrentCacheItem>>(json);

                    // A file containing JSON null leaves the cache empty.
                    if (list == null) return;

                    // If the file holds duplicate Ids, the last entry wins.
                    foreach (var item in list)
                        _memoryCache[item.Id] = item;
                }
                catch
                {
                    // Any read or parse error discards the entries added so far and leaves an
                    // empty cache.
                    _memoryCache.Clear();
                }
            }
        }

        // =====================================================
        // GET
        // =====================================================

        public static TorrentCacheItem Get(string torrentId)
        {
            EnsureLoaded();
            // Returns null for ids that are not cached.
            return _memoryCache.TryGetValue(torrentId, out var item)
                ? item
                : null;
        }

        // =====================================================
        // SAVE (variante TorrentCacheItem)
        // =====================================================

        public static void Save(TorrentCacheItem item)
        {
            EnsureLoaded();

            // CachedAt is overwritten with the current UTC time on every save, including items
            // that came from the API.
            item.CachedAt = DateTime.UtcNow;
            // Replaces any item with the same Id before the whole dictionary is written out again.
            _memoryCache[item.Id] = item;

            // Persistencia
            Persist();

            // Upsert en API solo si cliente disponible y el juego aún no existe
            if (ApiClient != null && !item.FromApi)
            {
                // Runs fire-and-forget, so Save returns before the upload finishes, and callers
                // never see its errors.
                _ = Task.Run(async () =>
                {
                    try
                    {
                        // If a remote entry with the same title already exists, the upload is
                        // skipped.
                        var exists = await ApiClient.GetByTituloAsync(item.Titulo);
                        if (exists != null)
                            return;

                        // The torrent Id must parse as a long; otherwise the exception is caught
                        // and nothing is uploaded. Screenshots are numbered from 0 in list order,
                        // so [a, b] becomes a→0 and b→1.
                        var dto = new JuegoMetadataDto
                        {
                            Id = long.Parse(item.Id), // mismo ID que torrent
                            Titulo = item.Titulo,
                            DescripcionEs = item.DescripcionEs,
                            BackgroundImage = item.BackgroundImage,
                            CachedAt = DateTime.UtcNow,

                            // Guardamos SIEMPRE con orden secuencial
                            Screenshots = item.Screenshots
                                .Select((url, i) => new JuegoScreenshotDto
                                {
                                    ImageUrl = url,
                                    Orden = i
                                })
                                .ToList()
                        };

                        await ApiClient.UpsertAsync(dto);
                    }
                    catch
                    {
                        // Silencioso — cache local sigue funcionando
                    }
                });
            }
        }

        // =====================================================
        // PERSISTENCIA
        // =====================================================

        private static void Persist()
        {
            // Writes the entire cache every time, indented, replacing the previous file. The
            // folder was created by EnsureLoaded.
            var list = _memoryCache.Values.ToList();
            string json = JsonSerializer.Serialize(
                list,
                new JsonSerializerOptions { WriteIndented = true }
            );

            File.WriteAllText(CachePath, json);
        }

        // =====================================================
        // GET OR LOAD
        // =====================================================

        public static async Task<TorrentCacheItem> GetOrLoadAsync(
            string torrentId,
            string titulo,
            Func<Task<TorrentCacheItem>> loadFromRawg,
            GamesMetaDataApiClient apiClient)
        {
            // Unlike GetOrCreateAsync, this looks the API up by title through the client passed
            // in, which must not be null. API errors propagate to the caller. The mapped item is
            // not marked FromApi, so Save's background task checks the title again before
            // uploading.
            var cached = Get(torrentId);
            if (cached != null)
                return cached;

            // PRIORIDAD A LA API:
            var apiData = await apiClient.GetByTituloAsync(titulo);
            if (apiData != null)
            {
                var item = MapFromApi(apiData);
                Save(item);
                return item;
            }

            // FALLBACK RAWG
            var rawgItem = await loadFromRawg();

            if (rawgItem != null)
            {
                Save(rawgItem);
                return rawgItem;
            }

            return null;
        }

        public static async Task<TorrentCacheItem> GetOrCreateAsync(
             string torrentId,
             Func<Task<TorrentCacheItem>> factory)
        {
            // 1) Intento en cache precargado
            var cached = Get(torrentId);
            if (cached != null)
                return cached;

            // 2) Intento en API (solo si se inyectó cliente)
            if (ApiClient != null)
            {
                try
                {
                    var apiDto = await ApiClient.GetByIdAsync(torrentId);
                    if (apiDto != null)
                    {
                        var fromApi = MapFromApi(apiDto);
                        // Marked FromApi so Save does not upload it back to the API.
                        fromApi.FromApi = true;
                        Save(fromApi);
                        return fromApi;
                    }
                }
                catch
                {
                    // no romper flujo; seguimos a factory()
                }
            }

            // 3) Ninguno de los anteriores → crear y guardar
            var created = await factory();
            // A null result from the factory is returned without being cached, so the next call
            // tries again.
            if (created == null)
                return null;

            Save(created);
            return created;
        }

        /// <summary>
        /// Screenshots are sorted by Orden before their URLs are taken, reversing the numbering
        /// done in Save. CachedAt and FromApi are not assigned here.
        /// </summary>
        private static TorrentCacheItem MapFromApi(JuegoMetadataDto dto)
        {
            return new TorrentCacheItem
            {
                Id = dto.Id.ToString(),
                Titulo = dto.Titulo,
                DescripcionEs = dto.DescripcionEs,
                BackgroundImage = dto.BackgroundImage,
                Screenshots = dto.Screenshots
                    .OrderBy(x => x.Orden)
                    .Select(x => x.ImageUrl)
                    .ToList()
            };
        }
    }
}
