/*
 * Tests torrent storage, catalogs and caching. NuevaCarpeta points the static TorrentPaths at a
 * new folder per test. TorrentLocalStore reads metadata JSON files, skipping unreadable ones,
 * resolving paths and normalizing categories, and TorrentCategoryStore saves an ordered category
 * list. Other tests cover MagnetToTorrentConverter's input checks and timeout,
 * ArchiveOrgCatalogSource through an IHttpClientFactory and the status-to-brush converter.
 * TorrentCacheService looks in its cache, then the API by title, then a caller's loader, and
 * uploads only items that did not come from the API.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using LandaBex.Helpers;
using LandaBex.Models;
using LandaBex.Services;
using LandaBex.Services.ExternalCatalog;
using LandaBex.Services.Http;
using Microsoft.UI;
using Microsoft.UI.Xaml.Media;
using Xunit;

namespace LandaBex.Tests
{
    public class TorrentsTests
    {
        /// <summary>
        /// TorrentPaths is static, so any test touching it must call this first or it would see
        /// another test's files.
        /// </summary>
        private static string NuevaCarpeta()
        {
            TorrentPaths.RootFolder = Path.Combine(TestEnvironment.LocalAppData, "torrents-" + Guid.NewGuid().ToString("N"));
            TorrentPaths.DownloadsRoot = Path.Combine(TorrentPaths.RootFolder, "descargas");
            return TorrentPaths.RootFolder;
        }

        [Fact]
        public void LocalStore_CargaRutasCompletasYAsignaCategoriaNormalizada()
        {
            string root = NuevaCarpeta();
            // Instalación nueva: la carpeta de descargas de los ajustes está vacía
            string descargas = TorrentPaths.DownloadsRoot;
            // Setting an empty downloads root must leave it reporting the earlier value.
            TorrentPaths.DownloadsRoot = "";
            Assert.Equal(descargas, TorrentPaths.DownloadsRoot);
            Directory.CreateDirectory(root);
            const string magnet = "magnet:?xt=urn:btih:0123456789abcdef0123456789abcdef01234567&dn=Juego";
            File.WriteAllText(TorrentPaths.GetTorrentJson("a1"), JsonSerializer.Serialize(new TorrentMetadata
            {
                Id = "a1", Title = "Juego", Image = "a1.jpg", TorrentFile = "a1.torrent", MagnetUri = magnet, Progress = 40, Category = "  acCIón "
            }));
            File.WriteAllText(TorrentPaths.GetTorrentJson("b2"), JsonSerializer.Serialize(new TorrentMetadata
            {
                Id = "b2", Title = "Web", Image = "https://cdn.example/b2.png", Category = "Todos"
            }));
            // The broken JSON file is skipped, so the count stays at 2.
            File.WriteAllText(Path.Combine(root, "roto.json"), "{no es json");

            var lista = TorrentLocalStore.Cargar().OrderBy(t => t.Id).ToList();

            Assert.Equal(2, lista.Count);
            // A bare image name is resolved under ImagesRoot, while a full URL is kept as is.
            Assert.Equal(Path.Combine(TorrentPaths.ImagesRoot, "a1.jpg"), lista[0].ImageUrl);
            Assert.Equal(TorrentPaths.GetTorrentFile("a1"), lista[0].TorrentFilePath);
            Assert.Equal(magnet, lista[0].MagnetUri);
            Assert.Equal(40, lista[0].Progress);
            Assert.Equal("Acción", lista[0].Category);
            Assert.Equal("https://cdn.example/b2.png", lista[1].ImageUrl);
            Assert.Equal("", lista[1].TorrentFilePath);
            Assert.Equal("", lista[1].Category);

            lista[0].Category = "rpg";
            // Saving the category writes "Rpg" and keeps the other stored fields, such as the
            // torrent file name and the magnet.
            TorrentLocalStore.AsignarCategoriaTorrent(lista[0]);
            var meta = JsonSerializer.Deserialize<TorrentMetadata>(File.ReadAllText(TorrentPaths.GetTorrentJson("a1")));
            Assert.Equal("Rpg", meta.Category);
            Assert.Equal("a1.torrent", meta.TorrentFile);
            Assert.Equal(magnet, meta.MagnetUri);
        }

        [Fact]
        public void CategoryStore_GuardaOrdenYQuitaTodos()
        {
            NuevaCarpeta();
            // No category file gives an empty list.
            Assert.Empty(TorrentCategoryStore.Cargar());

            TorrentCategoryStore.Guardar(new[]
            {
                new TorrentCategory { Name = "Zeta", Order = 7 },
                new TorrentCategory { Name = "Todos" },
                new TorrentCategory { Name = "Alfa", Order = 3, IconGlyph = "\uE896" }
            });

            var cats = TorrentCategoryStore.Cargar();
            Assert.Equal(new[] { "Zeta", "Alfa" }, cats.Select(c => c.Name));
            Assert.Equal(new[] { 0, 1 }, cats.Select(c => c.Order));
            Assert.Equal("\uE896", cats[1].IconGlyph);
        }

        [Fact]
        public async Task MagnetToTorrent_RechazaEnlacesMalosYAgotaElTiempoSinMetadatos()
        {
            using var conversor = new MagnetToTorrentConverter();
            string salida = Path.Combine(NuevaCarpeta(), "x.torrent");

            // A link that is not a magnet is rejected with FormatException.
            await Assert.ThrowsAsync<FormatException>(() => conversor.ConvertAsync("https://no-es-magnet", salida));
            // A 50 ms limit with no metadata gives a TimeoutException whose message mentions the
            // time limit, and no output file is left behind.
            var ex = await Assert.ThrowsAsync<TimeoutException>(() => conversor.ConvertAsync(
                "magnet:?xt=urn:btih:0123456789abcdef0123456789abcdef01234567", salida, TimeSpan.FromMilliseconds(50)));
            Assert.Contains("tiempo límite", ex.Message);
            Assert.False(File.Exists(salida));
        }

        /// <summary>
        /// Answers every request with fixed JSON and keeps the last URL asked for.
        /// </summary>
        private sealed class RespuestaGuardada : HttpMessageHandler
        {
            public string Pedida;
            private readonly string _json;
            public RespuestaGuardada(string json) { _json = json; }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
            {
                Pedida = request.RequestUri.ToString();
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(_json, Encoding.UTF8, "application/json") });
            }
        }

        /// <summary>
        /// Records the requested client name and hands out clients that do not dispose the shared
        /// handler. The localhost base address is what the built torrent URL starts with.
        /// </summary>
        private sealed class Fabrica : IHttpClientFactory
        {
            public string Nombre;
            private readonly HttpMessageHandler _handler;
            public Fabrica(HttpMessageHandler handler) { _handler = handler; }

            public HttpClient CreateClient(string name)
            {
                Nombre = name;
                return new HttpClient(_handler, false) { BaseAddress = new Uri("http://localhost:5999/") };
            }
        }

        [Fact]
        public async Task ArchiveOrg_LeeLaBusquedaGuardada()
        {
            // The record with no identifier is dropped. The one with only an identifier uses it as
            // its title and is not a safe candidate, while the first record is.
            const string json = "{\"response\":{\"numFound\":3,\"docs\":[" +
                "{\"identifier\":\"doom-shareware\",\"title\":\"Doom\",\"year\":1993,\"collection\":[\"softwarelibrary\",\"msdos\"],\"licenseurl\":\"https://creativecommons.org/licenses/by/4.0/\"}," +
                "{\"identifier\":\"sin-titulo\"}," +
                "{\"title\":\"Sin identificador\"}]}}";
            var handler = new RespuestaGuardada(json);
            var fabrica = new Fabrica(handler);
            var fuente = new ArchiveOrgCatalogSource(fabrica);

            var r = await fuente.SearchAsync("doom", 2, 24);

            Assert.Equal(LauncherHttpClientFactory.ArchiveOrgClientName, fabrica.Nombre);
            Assert.Contains("rows=24&page=2", handler.Pedida);
            // The term is wrapped in parentheses and joined with a software media-type filter.
            Assert.Contains("q=(doom) AND mediatype:(software)", Uri.UnescapeDataString(handler.Pedida));
            Assert.Equal(2, r.Count);
            Assert.Equal("Doom", r[0].Title);
            Assert.Equal("1993", r[0].Year);
            Assert.Equal("softwarelibrary, msdos", r[0].Collection);
            Assert.True(r[0].IsSafeCandidate);
            Assert.Equal("http://localhost:5999/download/doom-shareware/doom-shareware_archive.torrent", r[0].TorrentUrl);
            Assert.Equal("sin-titulo", r[1].Title);
            Assert.False(r[1].IsSafeCandidate);

            // A blank query and a response without docs both give an empty result.
            Assert.Empty(await fuente.SearchAsync("  ", 1, 24));
            Assert.Empty(await new ArchiveOrgCatalogSource(new Fabrica(new RespuestaGuardada("{}"))).SearchAsync("doom", 1, 24));
        }

        [Fact]
        public void TorrentStatusToBrush_DaUnColorPorEstado()
        {
            var conv = new TorrentStatusToBrush();
            Windows.UI.Color ColorDe(object v) => ((SolidColorBrush)conv.Convert(v, typeof(Brush), null, "")).Color;

            // Completed is green, generating is orange, failed is red, and null falls back to
            // gray.
            Assert.Equal(Colors.Green, ColorDe(TorrentGenerationStatus.Completado));
            Assert.Equal(Colors.Orange, ColorDe(TorrentGenerationStatus.Generando));
            Assert.Equal(Colors.Red, ColorDe(TorrentGenerationStatus.Fallido));
            Assert.Equal(Colors.Gray, ColorDe(null));
        }
            /// <summary>
            /// Records method, unescaped path and query, and body in a concurrent queue, since the
            /// upload runs in the background. A GET answered with null becomes a 404, and any other
            /// method gets "{}".
            /// </summary>
            private sealed class ApiMetadatos : HttpMessageHandler
        {
            public readonly System.Collections.Concurrent.ConcurrentQueue<(string Metodo, string Url, string Cuerpo)> Peticiones = new();
            public Func<string, string> Respuesta = _ => null;

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
            {
                var url = Uri.UnescapeDataString(request.RequestUri.PathAndQuery);
                Peticiones.Enqueue((request.Method.Method, url, request.Content == null ? null : await request.Content.ReadAsStringAsync(ct)));
                var json = request.Method == HttpMethod.Get ? Respuesta(url) : "{}";
                return json == null
                    ? new HttpResponseMessage(HttpStatusCode.NotFound)
                    : new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(json) };
            }
        }

        [Fact]
        public async Task TorrentCache_BuscaEnCacheLuegoApiPorTituloLuegoCargador()
        {
            var api = new ApiMetadatos
            {
                Respuesta = url => url.EndsWith("titulo=Halo")
                    ? "{\"id\":701,\"titulo\":\"Halo\",\"descripcionEs\":\"Es\",\"screenshots\":[{\"imageUrl\":\"b\",\"orden\":2},{\"imageUrl\":\"a\",\"orden\":1}]}"
                    : null
            };
            var cliente = new WinIU3_Dalletro_Launcher.Services.Api.GamesMetaDataApiClient(new HttpClient(api));
            int cargas = 0;
            // Wraps a fixed result in a loader that counts how often it is called.
            Func<Task<TorrentCacheItem>> cargador(TorrentCacheItem r) => () => { cargas++; return Task.FromResult(r); };

            // Id 701 is not cached yet, so the title lookup answers; screenshots are sorted by
            // orden, giving "a" before "b".
            var deApi = await Services.Torrents.TorrentCacheService.GetOrLoadAsync("701", "Halo", cargador(null), cliente);
            Assert.Equal(new[] { "a", "b" }, deApi.Screenshots);
            Assert.Equal("Es", deApi.DescripcionEs);
            // The second call comes from the cache: same instance, still one request and no loader
            // call.
            Assert.Same(deApi, await Services.Torrents.TorrentCacheService.GetOrLoadAsync("701", "Halo", cargador(null), cliente));
            Assert.Single(api.Peticiones);
            Assert.Equal(0, cargas);

            // The API answers 404 for this title, so the loader's item is returned and cached with
            // CachedAt set.
            var local = await Services.Torrents.TorrentCacheService.GetOrLoadAsync("702", "Nada", cargador(new TorrentCacheItem { Id = "702", Titulo = "Nada" }), cliente);
            Assert.Equal("Nada", local.Titulo);
            Assert.NotEqual(default, Services.Torrents.TorrentCacheService.Get("702").CachedAt);
            // A loader returning null gives null and caches nothing; that makes two loader calls
            // in all.
            Assert.Null(await Services.Torrents.TorrentCacheService.GetOrLoadAsync("703", "Nada", cargador(null), cliente));
            Assert.Null(Services.Torrents.TorrentCacheService.Get("703"));
            Assert.Equal(2, cargas);
            // The cache is also written to disk under the app folder.
            Assert.Contains("701", File.ReadAllText(Path.Combine(TestEnvironment.LocalAppData, "Inutil_Launcher", "cache", "torrents_cache.json")));
        }

        [Fact]
        public async Task TorrentCache_SoloSubeALaApiLoQueNoVieneDeElla()
        {
            var api = new ApiMetadatos { Respuesta = url => url.EndsWith("/801") ? "{\"id\":801,\"titulo\":\"Quake\"}" : null };
            // ApiClient is static, so it is cleared in the finally to keep other tests from using
            // this handler.
            Services.Torrents.TorrentCacheService.ApiClient = new WinIU3_Dalletro_Launcher.Services.Api.GamesMetaDataApiClient(new HttpClient(api));
            try
            {
                // The factory throws, so this passes only if the API result is used without
                // calling it.
                var deApi = await Services.Torrents.TorrentCacheService.GetOrCreateAsync("801", () => throw new InvalidOperationException());
                Assert.True(deApi.FromApi);

                var creado = await Services.Torrents.TorrentCacheService.GetOrCreateAsync("802",
                    () => Task.FromResult(new TorrentCacheItem { Id = "802", Titulo = "Doom", Screenshots = { "s0", "s1" } }));
                Assert.False(creado.FromApi);

                // Polls up to 100 times at 20 ms, about 2 s, for the background POST.
                for (int i = 0; i < 100 && !api.Peticiones.Any(p => p.Metodo == "POST"); i++)
                    await Task.Delay(20);
                // Exactly one POST, for 802; the item that came from the API is never uploaded.
                var subida = Assert.Single(api.Peticiones, p => p.Metodo == "POST");
                using var cuerpo = JsonDocument.Parse(subida.Cuerpo);
                var juego = cuerpo.RootElement.GetProperty("Juego");
                Assert.Equal(802, juego.GetProperty("Id").GetInt64());
                // Orden is each screenshot's zero-based position, so the second one gets 1.
                Assert.Equal(1, juego.GetProperty("Screenshots")[1].GetProperty("Orden").GetInt32());
            }
            finally
            {
                Services.Torrents.TorrentCacheService.ApiClient = null;
            }
        }
    }
}
