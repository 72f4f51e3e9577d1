/*
 * Tests the two server API clients and one file-tree DTO. Each client is built over an HttpClient
 * whose handler, HandlerGrabador, records every request with its body and answers through a
 * lambda. The tests then check the recorded URLs, methods and bodies, and how each call turns a
 * JSON null, an error status or a missing file into an exception, an empty list or null. The
 * ServidoresApiClient tests also reach the static ServidorCache timestamp by reflection. Their
 * results therefore depend on cache state that lives beyond a single test, which is why the
 * assembly turns off parallel test runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LandaBex.Domain;
using LandaBex.Services.Api;
using WinIU3_Dalletro_Launcher.Services.Api;
using Xunit;

namespace LandaBex.Tests
{
    /// <summary>
    /// Covers CrearServerApiClient. The clients are built without a BaseAddress, so every absolute
    /// URL asserted here comes from the client itself.
    /// </summary>
    public class CrearServerApiClientTests
    {
        [Fact]
        public async Task CrearServidor_EnviaElDtoYDevuelveElIdQueConsultaElEstado()
        {
            var id = Guid.NewGuid();
            // One handler serves both calls. It answers the POST with the creation status and any
            // other method with a progress status, so Peticiones[0] is the create and
            // Peticiones[1] is the status query.
            var h = new HandlerGrabador(r => r.Method == HttpMethod.Post
                ? HandlerGrabador.Json($"{{\"serverId\":\"{id}\",\"status\":\"CREATING\"}}")
                : HandlerGrabador.Json($"{{\"serverId\":\"{id}\",\"status\":\"downloading\",\"message\":\"SteamCMD 40%\"}}"));
            var api = new CrearServerApiClient(new HttpClient(h));

            var creado = await api.CrearServidorAsync(new CrearServidorDto { NombreServidor = "Valheim", SteamAppId = 896660 });
            var estado = await api.ObtenerEstadoServidorAsync(creado);

            Assert.Equal(id, creado);
            Assert.Equal("https://gameservers.example:5001/servers", h.Peticiones[0].Peticion.RequestUri.ToString());
            // The DTO is sent with camelCase property names, so NombreServidor arrives as
            // nombreServidor.
            Assert.Contains("\"nombreServidor\":\"Valheim\"", h.Peticiones[0].Cuerpo);
            Assert.Contains("\"steamAppId\":896660", h.Peticiones[0].Cuerpo);
            Assert.Equal($"https://gameservers.example:5001/servers/{id}/status", h.Peticiones[1].Peticion.RequestUri.ToString());
            Assert.Equal("downloading", estado.status);
            Assert.Equal("SteamCMD 40%", estado.message);
            // The Authorization header is asserted on the create request, so the client must
            // attach it to the requests it sends.
            Assert.Equal("Bearer YOUR_API_TOKEN", h.Peticiones[0].Peticion.Headers.Authorization.ToString());
        }

        [Fact]
        public async Task Respuestas_NulasOErroneas()
        {
            // A literal JSON null body makes create and status throw InvalidOperationException,
            // while the icon list comes back empty.
            var api = new CrearServerApiClient(new HttpClient(new HandlerGrabador(_ => HandlerGrabador.Json("null"))));
            await Assert.ThrowsAsync<InvalidOperationException>(() => api.CrearServidorAsync(new CrearServidorDto()));
            await Assert.ThrowsAsync<InvalidOperationException>(() => api.ObtenerEstadoServidorAsync(Guid.NewGuid()));
            Assert.Empty(await api.ObtenerIconosServidorAsync());

            // With a 502 and an empty body, the cover list comes back empty but the image list and
            // create throw HttpRequestException. List methods of this client do not all handle
            // failure the same way.
            var caido = new CrearServerApiClient(new HttpClient(new HandlerGrabador(_ => HandlerGrabador.Json("", HttpStatusCode.BadGateway))));
            Assert.Empty(await caido.ObtenerPortadasServidorAsync());
            await Assert.ThrowsAsync<HttpRequestException>(() => caido.ObtenerImagenesServidorAsync());
            await Assert.ThrowsAsync<HttpRequestException>(() => caido.CrearServidorAsync(new CrearServidorDto()));
        }

        [Fact]
        public async Task SubirPortada_EnviaElFicheroComoFileConSuTipoYLeeElRecurso()
        {
            // The upper-case .JPG extension still has to yield image/jpeg in the multipart part,
            // so the type lookup ignores case.
            var ruta = Path.Combine(Path.GetTempPath(), "Portada-" + Guid.NewGuid().ToString("N") + ".JPG");
            File.WriteAllText(ruta, "jpegdata");
            var h = new HandlerGrabador(_ => HandlerGrabador.Json("{\"nombre\":\"portada.jpg\",\"url\":\"https://cdn.example/portada.jpg\"}"));
            var api = new CrearServerApiClient(new HttpClient(h));

            var recurso = await api.SubirPortadaServidorAsync(ruta);

            Assert.Equal("portada.jpg", recurso.Nombre);
            Assert.Equal("https://gameservers.example:5001/servers/covers", h.Peticiones[0].Peticion.RequestUri.ToString());
            Assert.Contains("name=file", h.Peticiones[0].Cuerpo);
            Assert.Contains("Content-Type: image/jpeg", h.Peticiones[0].Cuerpo);
            Assert.Contains("jpegdata", h.Peticiones[0].Cuerpo);
            // A missing file throws FileNotFoundException before any request goes out; the single
            // recorded request on the next line is the earlier cover upload.
            await Assert.ThrowsAsync<FileNotFoundException>(() => api.SubirIconoServidorAsync(ruta + ".no"));
            Assert.Single(h.Peticiones);
        }

        [Fact]
        public async Task ArchivosDeConfigYLog_VanConSuMetodoYCuerpo()
        {
            // Every call is answered with 204 and no body, so these methods must accept an empty
            // success response.
            var h = new HandlerGrabador(_ => new HttpResponseMessage(HttpStatusCode.NoContent));
            var api = new CrearServerApiClient(new HttpClient(h));

            await api.AñadirArchivoConfigAsync("s1", new { path = "cfg/server.cfg", editorType = "text" });
            await api.QuitarArchivoConfigAsync("s1", "cfg/server.cfg");
            await api.ActualizarRutaLogAsync("s1", "logs/latest.log");

            // Add, remove and log-path update map to POST, DELETE and PUT, in that order.
            Assert.Equal(new[] { HttpMethod.Post, HttpMethod.Delete, HttpMethod.Put }, h.Peticiones.Select(p => p.Peticion.Method));
            Assert.Equal("https://gameservers.example:5001/servers/s1/config-files", h.Peticiones[1].Peticion.RequestUri.ToString());
            // The anonymous object is serialized with its member names exactly as written.
            Assert.Equal("{\"path\":\"cfg/server.cfg\",\"editorType\":\"text\"}", h.Peticiones[0].Cuerpo);
            // The DELETE carries the file path as a bare JSON string, not as an object.
            Assert.Equal("\"cfg/server.cfg\"", h.Peticiones[1].Cuerpo);
            Assert.Equal("{\"path\":\"logs/latest.log\"}", h.Peticiones[2].Cuerpo);
        }
    }

    /// <summary>
    /// Covers ServidoresApiClient, including its in-memory and on-disk cache of the simple server
    /// list.
    /// </summary>
    public class ServidoresApiClientTests
    {
        [Fact]
        public async Task ConfigDeUnServidor_SeListaLeeYGuarda()
        {
            // Routes by path. Any other path gets 200 for PUT and 404 otherwise, so the save
            // succeeds while the log of "otro" and content id 8 both come back null.
            var h = new HandlerGrabador(r => r.RequestUri.AbsolutePath switch
            {
                "/api/Servidores/s1/config" => HandlerGrabador.Json("[{\"id\":7,\"servidorId\":\"s1\",\"nombre\":\"server.cfg\",\"tipo\":\"text\",\"editable\":true}]"),
                "/api/Servidores/config/7/contenido" => HandlerGrabador.Json("{\"archivoId\":7,\"nombre\":\"server.cfg\",\"contenido\":\"maxplayers=10\"}"),
                _ => new HttpResponseMessage(r.Method == HttpMethod.Put ? HttpStatusCode.OK : HttpStatusCode.NotFound)
            });
            var api = new ServidoresApiClient(new HttpClient(h));

            var archivo = Assert.Single(await api.ObtenerConfigsAsync("s1"));
            var contenido = await api.ObtenerContenidoAsync(archivo.Id);
            Assert.True(archivo.Editable);
            Assert.Equal("maxplayers=10", contenido.Contenido);

            contenido.Contenido = "maxplayers=20";
            Assert.True(await api.GuardarContenidoAsync(contenido));
            // Index 2 because the list and content GETs were recorded first.
            Assert.Equal(HttpMethod.Put, h.Peticiones[2].Peticion.Method);
            Assert.Equal("https://api.launcher.example:5001/api/Servidores/config/contenido", h.Peticiones[2].Peticion.RequestUri.ToString());
            Assert.Contains("\"contenido\":\"maxplayers=20\"", h.Peticiones[2].Cuerpo);

            Assert.Null(await api.ObtenerLogAsync("otro"));
            Assert.Null(await api.ObtenerContenidoAsync(8));
        }

        [Fact]
        public async Task ArrancarPararYLog_UsanSuRutaYDicenSiElServicioAcepta()
        {
            // Only the stop path answers 409, so start yields true and stop yields false.
            var h = new HandlerGrabador(r => new HttpResponseMessage(r.RequestUri.AbsolutePath.EndsWith("/detener") ? HttpStatusCode.Conflict : HttpStatusCode.OK));
            var api = new ServidoresApiClient(new HttpClient(h));

            Assert.True(await api.IniciarAsync("s1"));
            Assert.False(await api.DetenerAsync("s1"));
            await api.ObtenerUltimasLineasLogAsync("s1", 200);

            Assert.Equal("https://api.launcher.example:5001/api/Servidores/s1/iniciar", h.Peticiones[0].Peticion.RequestUri.ToString());
            // The line count is passed as the lineas query parameter; Peticiones[1] is the stop
            // request.
            Assert.Equal("https://api.launcher.example:5001/api/Servidores/s1/log/contenido/ultimas?lineas=200", h.Peticiones[2].Peticion.RequestUri.ToString());
        }

        [Fact]
        public async Task ListaSimple_UnFalloNoDejaEnMemoriaUnaListaVacia()
        {
            // UltimaActualizacion is static and reached by reflection. Setting it to MinValue
            // makes the cached list look stale, so the next call goes to the network; the last
            // line restores it so later tests start stale too.
            var ultima = typeof(LandaBex.Domain.Cache.ServidorCache).GetProperty("UltimaActualizacion")!;
            ultima.SetValue(null, DateTime.MinValue);
            var respuestas = 0;
            // The first request fails with 500 and every later one returns a one-server list.
            var h = new HandlerGrabador(_ => ++respuestas == 1
                ? HandlerGrabador.Json("", HttpStatusCode.InternalServerError)
                : HandlerGrabador.Json("[{\"id\":\"s2\",\"nombre\":\"Rust\",\"estaActivo\":true}]"));
            var api = new ServidoresApiClient(new HttpClient(h));

            // The failed fetch yields null, and the second call still fetches because no empty
            // list was kept in memory.
            Assert.Null(await api.ObtenerServidoresSimpleConCacheAsync());
            Assert.Equal("Rust", Assert.Single(await api.ObtenerServidoresSimpleConCacheAsync()).Nombre);
            ultima.SetValue(null, DateTime.MinValue);
        }

        [Fact]
        public async Task ListaSimple_SeGuardaEnMemoriaYDiscoYUnFalloDaListaVacia()
        {
            var respuestas = 0;
            // Only the first request succeeds; any request after it would get 500.
            var h = new HandlerGrabador(_ => ++respuestas == 1
                ? HandlerGrabador.Json("[{\"id\":\"s1\",\"nombre\":\"Valheim\",\"estaActivo\":true}]")
                : HandlerGrabador.Json("", HttpStatusCode.InternalServerError));
            var api = new ServidoresApiClient(new HttpClient(h));

            var primera = await api.ObtenerServidoresSimpleConCacheAsync();
            var segunda = await api.ObtenerServidoresSimpleConCacheAsync();
            var desdeDisco = await api.ObtenerServidoresSimpleAsync();

            Assert.Equal("Valheim", Assert.Single(primera).Nombre);
            // The second cached call returns the very same list instance without a new request.
            Assert.Same(primera, segunda);
            // The non-cached list read is served from the disk copy written by the first call, as
            // the single recorded request confirms.
            Assert.Equal("s1", Assert.Single(desdeDisco).Id);
            Assert.Single(h.Peticiones);
            // The API-only method does hit the network and turns the 500 into null.
            Assert.Null(await api.ObtenerServidoresSimpleDesdeApiAsync());
        }
    }

    /// <summary>
    /// Covers the derived Extension and EsArchivoConfigurable of FileTreeNodeDto.
    /// </summary>
    public class FileTreeNodeDtoTests
    {
        /// <summary>
        /// The extension is lower-cased and keeps its dot. A directory gets an empty extension and
        /// is never configurable, even with a .json name; .ini counts as configurable and .log does
        /// not.
        /// </summary>
        [Theory]
        [InlineData("Server.INI", false, ".ini", true)]
        [InlineData("latest.log", false, ".log", false)]
        [InlineData("cfg.json", true, "", false)]
        public void Extension_YSiEsConfigurable(string nombre, bool esDirectorio, string extension, bool configurable)
        {
            var nodo = new FileTreeNodeDto { Name = nombre, IsDirectory = esDirectorio };
            Assert.Equal(extension, nodo.Extension);
            Assert.Equal(configurable, nodo.EsArchivoConfigurable);
        }
    }
}

// The app's copies of these DTOs name WinUI or Windows App SDK types (row brushes, resources),
// which need Windows; the API clients under test only carry them.
namespace LandaBex.Domain
{
    public class ServidorDto { public string id { get; set; } }
    public sealed class ServidorResumenDto { public string id { get; set; } public string nombre { get; set; } }
}
/// <summary>
/// Declared outside any namespace, so it lives in the global namespace; it has no members.
/// </summary>
public class UserGameActiveDto { }
