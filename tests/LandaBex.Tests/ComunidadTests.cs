/*
 * Tests the community feature against a fake HTTP handler and the cache file on disk. It covers
 * the API client's post listing, commenting and failure fallbacks. It covers the new-content
 * service, which compares the server's latest ids with the ids saved in the cache. It also covers
 * the cache's round trip and recovery from a corrupt file, and the region flag lookup. The
 * constructor deletes the cache file before every test, because xUnit builds a new instance per
 * test; the novedades test relies on this to start with no saved ids. Session.Usuario is static,
 * so the test that sets it resets it in a finally block.
 */
using System.Net;
using System.Net.Http;
using LandaBex.Domain.Comunidad;
using LandaBex.Domain.Users;
using LandaBex.Helpers.Comunidad;
using LandaBex.Services.Api;
using LandaBex.Services.Comunidad;
using WinIU3_Dalletro_Launcher.Helpers.Cache;
using WinIU3_Dalletro_Launcher.Services.Info;
using Xunit;

namespace LandaBex.Tests
{
    public class ComunidadTests
    {
        /// <summary>
        /// Location of the file ComunidadPostCache saves to. The tests delete it and overwrite it
        /// directly, so it has to match the cache's own path.
        /// </summary>
        private static readonly string CacheFile = Path.Combine(TestEnvironment.LocalAppData, "Inutil_Launcher", "cache", "comunidad.json");

        // Responde con el texto y el estado que la prueba pone, y guarda cada petición con su cuerpo
        private sealed class Servidor : HttpMessageHandler
        {
            /// <summary>
            /// Requests in arrival order, each with its body read as text during the send, or null
            /// when it has no content. The body is read there so assertions can still inspect it
            /// after the client has finished.
            /// </summary>
            public readonly List<(HttpRequestMessage Peticion, string Cuerpo)> Peticiones = new();
            /// <summary>
            /// Respuesta and Estado can be changed between calls, so one handler can serve a
            /// sequence of scenarios within a single test.
            /// </summary>
            public string Respuesta = "{}";
            public HttpStatusCode Estado = HttpStatusCode.OK;

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
            {
                Peticiones.Add((request, request.Content == null ? null : await request.Content.ReadAsStringAsync(ct)));
                return new HttpResponseMessage(Estado) { Content = new StringContent(Respuesta) };
            }
        }

        public ComunidadTests() { if (File.Exists(CacheFile)) File.Delete(CacheFile); }

        [Fact]
        public async Task ElClientePidePostsYComentaConElGamertagDeLaSesion()
        {
            var servidor = new Servidor
            {
                Respuesta = "{\"page\":2,\"posts\":[{\"id\":7,\"titulo\":\"Hola\",\"linkUrl\":\"https://a.example\",\"fijado\":true," +
                            "\"autor\":{\"gamertag\":\"Ana\"},\"comentarios\":[{\"autorGamertag\":\"Luis\",\"contenido\":\"ok\"}]}]}"
            };
            var api = new ComunidadApiClient(new HttpClient(servidor));

            var post = Assert.Single(await api.ObtenerPostsAsync(2, 10));
            // TieneLink is not a JSON field; it is expected to be true because the payload's
            // linkUrl is set.
            Assert.Equal((7L, "Hola", "Ana", true, true), (post.Id, post.Titulo, post.Autor.Gamertag, post.Fijado, post.TieneLink));
            Assert.Equal("Luis", Assert.Single(post.Comentarios).AutorGamertag);
            var peticion = servidor.Peticiones.Single().Peticion;
            // The query carries page and pageSize exactly as passed, and the request has a Bearer
            // Authorization scheme.
            Assert.Equal("https://dalletro.example:5001/api/Comunidad/posts?page=2&pageSize=10", peticion.RequestUri.ToString());
            Assert.Equal("Bearer", peticion.Headers.Authorization.Scheme);

            // The gamertag contains a space and an accented letter, to check that the client
            // percent-encodes it as UTF-8 in the gametag query parameter.
            Session.Usuario = new UserInfoDto { Gamertag = "Ana Pérez" };
            try
            {
                Assert.True(await api.EnviarComentarioAsync(7, "¡buen post!"));
                var (comentario, cuerpo) = servidor.Peticiones.Last();
                Assert.Equal(HttpMethod.Post, comentario.Method);
                Assert.Equal("/api/Comunidad/post/7/comentario?gametag=Ana%20P%C3%A9rez", comentario.RequestUri.PathAndQuery);
                // The comment text travels in the JSON body under the property texto, not in the
                // URL.
                Assert.Equal("¡buen post!", System.Text.Json.JsonDocument.Parse(cuerpo).RootElement.GetProperty("texto").GetString());

                // A 500 status covers the failure paths. The comment call returns false, the post
                // list comes back empty and novedades reports zero new items, all without
                // throwing.
                servidor.Estado = HttpStatusCode.InternalServerError;
                Assert.False(await api.EnviarComentarioAsync(7, "otra"));
                Assert.Empty(await api.ObtenerPostsAsync(0, 10));
                Assert.Equal(0, (await api.ObtenerNovedadesAsync(1, 1)).TotalNuevos);
            }
            finally
            {
                Session.Usuario = null;
            }
        }

        [Fact]
        public async Task NovedadesCuentaLoNuevoDesdeLosUltimosIdsVistos()
        {
            // Removes any synchronization context on this thread, so the service's continuations
            // and its event call are not queued to one.
            SynchronizationContext.SetSynchronizationContext(null);
            var servidor = new Servidor { Respuesta = "{\"postsNuevos\":40,\"ultimoPostId\":40,\"ultimoComentarioId\":9}" };
            var servicio = new ComunidadNovedadesService(new ComunidadApiClient(new HttpClient(servidor)));
            var avisos = new List<ComunidadNovedadesDto>();
            servicio.OnNovedadesDetectadas += avisos.Add;

            // Sin ids guardados solo se apuntan los últimos, sin avisar de todo lo anterior
            await servicio.ComprobarAsync();
            Assert.Empty(avisos);
            // On the first run both ids from the reply, 40 and 9, are stored and no notice is
            // raised.
            Assert.Equal((40L, 9L), (ComunidadPostCache.Load().LastPostId, ComunidadPostCache.Load().LastComentarioId));

            servidor.Respuesta = "{\"postsNuevos\":2,\"comentariosNuevos\":1,\"ultimoPostId\":42,\"ultimoComentarioId\":10,\"ultimoAutorGamertag\":\"Ana\"}";
            // Worked case: since ids 40 and 9, the server reports 2 new posts and 1 new comment.
            // The single notice totals 3 and names the last author, and the saved post id moves up
            // to 42.
            await servicio.ComprobarAsync();
            // The saved ids are sent back as desdePostId and desdeComentarioId.
            Assert.EndsWith("/novedades?desdePostId=40&desdeComentarioId=9", servidor.Peticiones.Last().Peticion.RequestUri.ToString());
            var aviso = Assert.Single(avisos);
            Assert.Equal((3, "Ana"), (aviso.TotalNuevos, aviso.UltimoAutorGamertag));
            Assert.Equal(42L, ComunidadPostCache.Load().LastPostId);

            servidor.Respuesta = "{\"ultimoPostId\":42,\"ultimoComentarioId\":10}";
            // A reply with no new counts raises no notice, so the list still holds one.
            await servicio.ComprobarAsync();
            Assert.Single(avisos);
        }

        [Fact]
        public void CachéDePostsGuardaYVuelveEnBlancoSiElArchivoEstaRoto()
        {
            new ComunidadPostCache { LastPostId = 5, LastComentarioId = 3 }.Save();
            Assert.Equal((5L, 3L), (ComunidadPostCache.Load().LastPostId, ComunidadPostCache.Load().LastComentarioId));

            // Invalid JSON in the file makes Load return a blank cache with id 0 instead of
            // throwing.
            File.WriteAllText(CacheFile, "{roto");
            Assert.Equal(0L, ComunidadPostCache.Load().LastPostId);
        }

        [Fact]
        public void BanderaDeLaComunidadPorCiudadORegion()
        {
            // The city name is trimmed and matched regardless of case, then mapped to its region's
            // image path. Asturias and null both give an empty string.
            Assert.EndsWith("Andalucia.png", ComunidadFlagHelper.ObtenerRutaBandera("  malaga "));
            Assert.EndsWith("Cantabria.png", ComunidadFlagHelper.ObtenerRutaBandera("Santander"));
            Assert.Equal("", ComunidadFlagHelper.ObtenerRutaBandera("Asturias"));
            Assert.Equal("", ComunidadFlagHelper.ObtenerRutaBandera(null));
        }
    }
}
