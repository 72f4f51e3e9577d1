/*
 * Caches game details per torrent Id, both in memory and in one JSON file under
 * LocalApplicationData. Lookups try the local cache first, then the remote metadata API, then a
 * fallback loader supplied by the caller. Whatever is found is saved locally, and items not marked
 * FromApi are also uploaded to the API in the background. The file is read lazily on the first Get
 * or Save, and every Save rewrites the whole file.
 */
using LandaBex.Domain;
using LandaBex.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using WinIU3_Dalletro_Launcher.Services.Api;

namespace LandaBex.Services.Torrents
{
    public static class TorrentCacheService
    {
        /// <summary>
        /// Used by Save for uploads and by GetOrCreateAsync for lookups; while it is null, both
        /// skip the API.
        /// </summary>
        public static GamesMetaDataApiClient ApiClient { get; set; }
        /// <summary>
        /// Queries the API by title rather than by Id, using the client passed in rather than
        /// ApiClient. Items mapped from the API here keep FromApi false, so Save still queues an
        /// upload, which stops as soon as ApiClient finds the title.
        /// </summary>
        public static async Task<TorrentCacheItem?> GetOrLoadAsync(
    string torrentId,
    string titulo,
    Func<Task<TorrentCacheItem?>> loadFromRawg,
    GamesMetaDataApiClient apiClient)
        {
            // 1) Buscar en caché local primero
            var cached = Get(torrentId);
            if (cached != null)
                return cached;

            // 2) Si no es local, buscar en la API (por cualquier usuario)
            var apiData = await apiClient.GetByTituloAsync(titulo);
            if (apiData != null)
            {
                var item = MapFromApi(apiData);
                Save(item); // guardar local
                return item;
            }

            // 3) Si la API no lo tiene, buscar en RAWG
            var rawgItem = await loadFromRawg();
            if (rawgItem != null)
            {
                Save(rawgItem); // guardar local
                return rawgItem;
            }

            // 4) Nada encontrado
            return null;
        }

        // RUTA segura en AppData
        private static readonly string CachePath =
            Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Inutil_Launcher", "cache", "torrents_cache.json"
            );

        // cache en memoria
        private static readonly Dictionary<string, TorrentCacheItem> _memoryCache
            = new Dictionary<string, TorrentCacheItem>();

        private static bool _loaded = false;
        private static readonly object _lock = new();

        // ============================
        // CARGAR DESDE DISCO
        // ============================
        private static void EnsureLoaded()
        {
            // Double-checked under the lock, so the file is read at most once. _loaded is set
            // before reading, so a failed read is never retried and a corrupt file leaves the
            // cache empty for the rest of the session. When Ids repeat in the file, the last entry
            // wins.
            if (_loaded) return;
            lock (_lock)
            {
                if (_loaded) return;
                _loaded = true;

                var carpetaLocal = Path.GetDirectoryName(CachePath)!;
                if (!Directory.Exists(carpetaLocal))
                    Directory.CreateDirectory(carpetaLocal);

                if (!File.Exists(CachePath))
                    return;

                try
                {
                    var json = File.ReadAllText(CachePath);
                    var items = JsonSerializer.Deserialize<List<TorrentCacheItem>>(json);
                    if (items == null) return;

                    foreach (var i in items)
                        _memoryCache[i.Id] = i;
                }
                catch
                {
                    _memoryCache.Clear();
                }
            }
        }

        // ============================
        // OBTENER
        // ============================
        public static TorrentCacheItem? Get(string torrentId)
        {
            EnsureLoaded();
            // Ids are matched exactly, including case.
            return _memoryCache.TryGetValue(torrentId, out var item)
                ? item
                : null;
        }

        // ============================
        // GUARDAR
        // ============================
        public static void Save(TorrentCacheItem item)
        {
            EnsureLoaded();
            // CachedAt is set to the current UTC time on every save, and an item with an existing
            // Id replaces the old entry.
            item.CachedAt = DateTime.UtcNow;

            // Guardar en memoria local
            _memoryCache[item.Id] = item;
            Persist();

            // 🔥 Subir a la API si no viene de la API
            if (ApiClient != null && !item.FromApi)
            {
                // The upload runs in the background and is not awaited. It first checks the API by
                // title and does nothing if the title is found. The Id must parse as a long: a
                // non-numeric Id throws inside the task, and the empty catch drops the upload just
                // as it drops any API error.
                _ = Task.Run(async () =>
                {
                    try
                    {
                        var exists = await ApiClient.GetByTituloAsync(item.Titulo);
                        if (exists != null) return;

                        await ApiClient.UpsertAsync(new JuegoMetadataDto
                        {
                            Id = long.Parse(item.Id.ToString()),
                            Titulo = item.Titulo,
                            DescripcionEs = item.DescripcionEs,
                            BackgroundImage = item.BackgroundImage,
                            CachedAt = DateTime.UtcNow,
                            Screenshots = item.Screenshots
                                .Select((url, i) => new JuegoScreenshotDto { ImageUrl = url, Orden = i })
                                .ToList()
                        });
                    }
                    catch
                    {
                    }
                });
            }
        }

        // ============================
        // PERSISTENCIA DISCO
        // ============================
        private static void Persist()
        {
            // Writes the full in-memory list each time, overwriting the file. Its folder already
            // exists because EnsureLoaded created it.
            var list = _memoryCache.Values.ToList();
            var json = JsonSerializer.Serialize(list, new JsonSerializerOptions { WriteIndented = true });
            File.WriteAllText(CachePath, json);
        }

        // ============================
        // GET OR CREATE
        // ============================
        public static async Task<TorrentCacheItem?> GetOrCreateAsync(
    string torrentId,
    Func<Task<TorrentCacheItem?>> factory
        )
        {
            // Unlike GetOrLoadAsync, this queries the API by torrent Id and swallows its errors.
            // An API hit is marked FromApi, so Save does not upload it again. The factory runs
            // only when neither the cache nor the API has the item, and a null result is not
            // cached.
            var cached = Get(torrentId);
            if (cached != null)
                return cached;

            //  PRIMERO: buscar en la API
            if (ApiClient != null)
            {
                try
                {
                    var apiDto = await ApiClient.GetByIdAsync(torrentId);
                    if (apiDto != null)
                    {
                        var fromApi = MapFromApi(apiDto);
                        fromApi.FromApi = true;

                        Save(fromApi);
                        return fromApi;
                    }
                }
                catch
                {
                }
            }

            // SEGUNDO: generar desde RAWG
            var created = await factory();
            if (created == null)
                return null;

            Save(created);
            return created;
        }

        /// <summary>
        /// Screenshots are sorted by Orden, so list positions match the order indices Save sends
        /// when uploading. FromApi is left for the caller to set.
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
