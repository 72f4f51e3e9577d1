/*
 * Wraps the game-server back-end's HTTP API. Each public method builds one request on the shared
 * HttpClient, sends it, and turns the reply into a domain object, a list, a string or nothing.
 * Listing, creating and status calls throw on failure. The icon and image list calls return an
 * empty list when the body is JSON null, and the cover list call returns an empty list on any
 * error. The Guid returned by CrearServidorAsync is the same type ObtenerEstadoServidorAsync takes
 * to build its status URL. The three upload methods share one pattern: check the file exists, send
 * it as a multipart field named "file", then read back the stored resource.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using LandaBex.Domain;

namespace LandaBex.Services.Api
{
    /// <summary>
    /// Keeps no state besides the HttpClient and its default headers, so its calls need no
    /// particular order.
    /// </summary>
    public class CrearServerApiClient
    {
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Only CrearServidorAsync and ObtenerEstadoServidorAsync build their URLs from this
        /// constant; the other methods write the full address inline.
        /// </summary>
        private const string BaseUrl = "https://gameservers.example:5001/servers";

        public CrearServerApiClient(HttpClient httpClient)
        {
            _httpClient = httpClient;

            // Clearing first removes any default headers the injected client already had. After
            // construction, every request sent through that HttpClient instance, by this class or
            // any other holder, carries exactly this Authorization header.
            _httpClient.DefaultRequestHeaders.Clear();
            _httpClient.DefaultRequestHeaders.Add(
                "Authorization",
                "Bearer YOUR_API_TOKEN"
            );
        }

        // ------------------------------------------------------------
        // GET /servers/list
        // ------------------------------------------------------------
        public async Task<List<ServidorResumenDto>> ListarServidoresAsync()
        {
            var response = await _httpClient.GetAsync(
                "https://gameservers.example:5001/servers/list");

            // Any non-2xx status becomes an HttpRequestException before the body is read; a body
            // of JSON null deserializes to null and is rejected by the check below.
            response.EnsureSuccessStatusCode();

            var result = await response.Content
                .ReadFromJsonAsync<List<ServidorResumenDto>>();

            if (result == null)
                throw new InvalidOperationException(
                    "La API no devolvió una lista válida de servidores");

            return result;
        }

        public async Task<Guid> CrearServidorAsync(CrearServidorDto dto)
        {
            // PostAsJsonAsync serializes dto with web defaults, so property names go out in
            // camelCase; the reply must carry the new server's Guid in ServerId.
            var response = await _httpClient.PostAsJsonAsync(BaseUrl, dto);
            response.EnsureSuccessStatusCode();

            var result = await response.Content.ReadFromJsonAsync<CrearServidorResponseDto>();
            if (result == null)
                throw new InvalidOperationException("La API no devolvió respuesta válida");

            return result.ServerId;
        }

        public async Task<ServerCreationStatusDto> ObtenerEstadoServidorAsync(Guid id)
        {
            var url = $"{BaseUrl}/{id}/status";
            // GetFromJsonAsync checks the status itself and throws HttpRequestException on
            // failure, so only a JSON null body reaches the null check.
            var result = await _httpClient
                .GetFromJsonAsync<ServerCreationStatusDto>(url);

            if (result == null)
                throw new InvalidOperationException("La API no devolvió un estado válido del servidor");

            return result;
        }

        public async Task<string> ObtenerFilesystemAsync(string serverName)
        {
            // serverName is escaped into the query, e.g. "My Server" becomes
            // ServerName=My%20Server; the reply is returned as raw text without parsing.
            var url = $"https://gameservers.example:5001/servers/filesystem?ServerName={Uri.EscapeDataString(serverName)}";
            return await _httpClient.GetStringAsync(url);
        }

        public async Task<List<ServerResourceDto>> ObtenerIconosServidorAsync()
        {
            var url = "https://gameservers.example:5001/servers/icons";
            var result = await _httpClient.GetFromJsonAsync<List<ServerResourceDto>>(url);
            // A JSON null body gives an empty list, but a non-success status still throws from
            // GetFromJsonAsync.
            return result ?? new List<ServerResourceDto>();
        }

        public async Task<ServerResourceDto> SubirIconoServidorAsync(string filePath)
        {
            if (!File.Exists(filePath))
                throw new FileNotFoundException("No existe el archivo .ico", filePath);

            using var content = new MultipartFormDataContent();
            var fileStream = File.OpenRead(filePath);
            var fileContent = new StreamContent(fileStream);

            // The content type is always image/x-icon, whatever the file's extension.
            fileContent.Headers.ContentType = new MediaTypeHeaderValue("image/x-icon");
            // The part is named "file" and carries only the file name, e.g. C:\img\a.ico is sent
            // as a.ico.
            content.Add(fileContent, "file", Path.GetFileName(filePath));

            var response = await _httpClient.PostAsync(
                "https://gameservers.example:5001/servers/icons",
                content);

            response.EnsureSuccessStatusCode();

            var result = await response.Content.ReadFromJsonAsync<ServerResourceDto>();
            if (result == null)
                throw new InvalidOperationException("La API no devolvió el icono subido");

            return result;
        }

        public async Task<List<ServerResourceDto>> ObtenerImagenesServidorAsync()
        {
            var url = "https://gameservers.example:5001/servers/images";
            var result = await _httpClient.GetFromJsonAsync<List<ServerResourceDto>>(url);
            return result ?? new List<ServerResourceDto>();
        }

        public async Task<ServerResourceDto> SubirImagenServidorAsync(string filePath)
        {
            if (!File.Exists(filePath))
                throw new FileNotFoundException("No existe la imagen", filePath);

            using var content = new MultipartFormDataContent();
            var fileStream = File.OpenRead(filePath);
            var fileContent = new StreamContent(fileStream);

            fileContent.Headers.ContentType = new MediaTypeHeaderValue("image/*");
            content.Add(fileContent, "file", Path.GetFileName(filePath));

            var response = await _httpClient.PostAsync(
                "https://gameservers.example:5001/servers/images",
                content);

            response.EnsureSuccessStatusCode();

            var result = await response.Content.ReadFromJsonAsync<ServerResourceDto>();
            if (result == null)
                throw new InvalidOperationException("La API no devolvió la imagen subida");

            return result;
        }

        public async Task<List<ServerResourceDto>> ObtenerPortadasServidorAsync()
        {
            try
            {
                var url = "https://gameservers.example:5001/servers/covers";
                var result = await _httpClient.GetFromJsonAsync<List<ServerResourceDto>>(url);
                return result ?? new List<ServerResourceDto>();
            }
            catch (Exception)
            {
                // Any failure yields an empty list instead of an exception, including a
                // non-success status, a network error or malformed JSON. Callers therefore cannot
                // tell an error from having no covers.
                return new List<ServerResourceDto>();
            }
        }

        public async Task<ServerResourceDto> SubirPortadaServidorAsync(string filePath)
        {
            if (!File.Exists(filePath))
                throw new FileNotFoundException("No existe la imagen", filePath);

            var extension = Path.GetExtension(filePath);

            using var content = new MultipartFormDataContent();
            // The using declaration disposes the stream when the method returns, after the request
            // has been sent.
            using var fileStream = File.OpenRead(filePath);
            var fileContent = new StreamContent(fileStream);

            // Example: "Portada.JPG" gives ".JPG", which is lowered to ".jpg" and mapped to
            // image/jpeg; ".gif" or a file with no extension falls to application/octet-stream.
            fileContent.Headers.ContentType = new MediaTypeHeaderValue(GetImageContentType(extension));
            content.Add(fileContent, "file", Path.GetFileName(filePath));

            var response = await _httpClient.PostAsync(
                "https://gameservers.example:5001/servers/covers",
                content);

            response.EnsureSuccessStatusCode();

            var result = await response.Content.ReadFromJsonAsync<ServerResourceDto>();
            if (result == null)
                throw new InvalidOperationException("La API no devolvió la portada subida");

            return result;
        }

        private string GetImageContentType(string extension)
        {
            // ToLower uses the current culture; only the three listed extensions get an image
            // type.
            return extension.ToLower() switch
            {
                ".png" => "image/png",
                ".jpg" => "image/jpeg",
                ".jpeg" => "image/jpeg",
                _ => "application/octet-stream"
            };
        }

        public async Task ActivarServidorAsync(string servidorId)
        {
            // No body is sent, and servidorId is placed in the path as given, so it must already
            // be a valid path segment; the same holds for the deactivate and config calls below.
            var response = await _httpClient.PostAsync(
                $"https://gameservers.example:5001/servers/{servidorId}/activate",
                null);

            response.EnsureSuccessStatusCode();
        }

        public async Task DesactivarServidorAsync(string servidorId)
        {
            var response = await _httpClient.PostAsync(
                $"https://gameservers.example:5001/servers/{servidorId}/deactivate",
                null);

            response.EnsureSuccessStatusCode();
        }

        public async Task AñadirArchivoConfigAsync(string servidorId, object payload)
        {
            var request = new HttpRequestMessage(
                HttpMethod.Post,
                $"https://gameservers.example:5001/servers/{servidorId}/config-files");

            // JsonSerializer.Serialize uses default options, so payload property names go out
            // exactly as declared, not camelCased as in CrearServidorAsync.
            request.Content = new StringContent(
                JsonSerializer.Serialize(payload),
                Encoding.UTF8,
                "application/json");

            var response = await _httpClient.SendAsync(request);
            response.EnsureSuccessStatusCode();
        }

        public async Task QuitarArchivoConfigAsync(string servidorId, object payload)
        {
            // HttpClient.DeleteAsync takes no content, so this DELETE is built by hand to carry
            // the same JSON body shape as the POST above.
            var request = new HttpRequestMessage(
                HttpMethod.Delete,
                $"https://gameservers.example:5001/servers/{servidorId}/config-files");

            request.Content = new StringContent(
                JsonSerializer.Serialize(payload),
                Encoding.UTF8,
                "application/json");

            var response = await _httpClient.SendAsync(request);
            response.EnsureSuccessStatusCode();
        }

        public async Task ActualizarRutaLogAsync(string servidorId, string rutaLog)
        {
            // The anonymous type serializes as a single path field, e.g. rutaLog "logs/latest.log"
            // gives {"path":"logs/latest.log"}.
            var payload = new { path = rutaLog };

            var request = new HttpRequestMessage(
                HttpMethod.Put,
                $"https://gameservers.example:5001/servers/{servidorId}/logs");

            request.Content = new StringContent(
                JsonSerializer.Serialize(payload),
                Encoding.UTF8,
                "application/json");

            var response = await _httpClient.SendAsync(request);
            response.EnsureSuccessStatusCode();
        }
    }
}
