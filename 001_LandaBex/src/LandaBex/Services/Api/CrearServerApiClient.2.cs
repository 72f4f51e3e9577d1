/*
 * Calls the server-management endpoints: listing and creating servers, reading creation status and
 * a server's filesystem, and listing and uploading icons, images and covers. It also starts and
 * stops a server and adds, removes or relocates its config and log files. All requests go through
 * one HttpClient whose default headers the constructor replaces with a bearer Authorization
 * header. Most calls throw HttpRequestException on a non-success status and
 * InvalidOperationException when a required JSON body is null. The resource list calls return an
 * empty list for a null body, and the cover list also swallows every error.
 */
using LandaBex.Domain;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace LandaBex.Services.Api
{
    public class CrearServerApiClient
    {
        private readonly HttpClient _httpClient;
        private const string BaseUrl = "https://launcher-api.example:5001/servers";
        // ✅ Constructor que recibe HttpClient configurado
        public CrearServerApiClient(HttpClient httpClient)
        {
            _httpClient = httpClient;
            // Every existing default header is removed first; Add takes the raw string, so the
            // value is sent exactly as given.
            _httpClient.DefaultRequestHeaders.Clear();
            _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer YOUR_API_TOKEN");
        }

        public async Task<List<ServidorResumenDto>> ListarServidoresAsync()
        {
            // ✅ GET list
            var response = await _httpClient.GetAsync("https://launcher-api.example:5001/servers/list");
            response.EnsureSuccessStatusCode();

            var result = await response.Content.ReadFromJsonAsync<List<ServidorResumenDto>>();
            // A body holding the JSON literal null deserializes to null, and that case is turned
            // into an exception rather than an empty list.
            if (result == null)
                throw new InvalidOperationException("La API no devolvió una lista válida de servidores");

            return result;
        }

        public async Task<Guid> CrearServidorAsync(CrearServidorDto dto)
        {
            // The DTO is posted as JSON to the base address itself, and the new server's id comes
            // back in the response body.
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
            // GetFromJsonAsync already throws HttpRequestException on a non-success status, so the
            // null check below only covers a null body.
            var result = await _httpClient.GetFromJsonAsync<ServerCreationStatusDto>(url);

            if (result == null)
                throw new InvalidOperationException("La API no devolvió un estado válido del servidor");

            return result;

        }
        public async Task<string> ObtenerFilesystemAsync(string serverName)
        {
            var url = $"https://launcher-api.example:5001/servers/filesystem?ServerName={Uri.EscapeDataString(serverName)}";
            // The server name is escaped for the query string, and the response is returned as raw
            // text without any parsing.
            return await _httpClient.GetStringAsync(url);
        }

        public async Task<List<ServerResourceDto>> ObtenerIconosServidorAsync()
        {
            var url = $"https://launcher-api.example:5001/servers/icons";
            var result = await _httpClient.GetFromJsonAsync<List<ServerResourceDto>>(url);
            // A null body becomes an empty list, but request failures still throw, unlike the
            // cover list.
            return result ?? new List<ServerResourceDto>();
        }

        public async Task<ServerResourceDto> SubirIconoServidorAsync(string filePath)
        {
            if (!File.Exists(filePath))
                throw new FileNotFoundException("No existe el archivo .ico", filePath);

            using var content = new MultipartFormDataContent();
            var fileStream = File.OpenRead(filePath);
            // The file is sent as a single multipart field named file that carries only the local
            // file name, for example C:\icons\a.ico is sent as a.ico.
            var fileContent = new StreamContent(fileStream);

            // The icon upload always declares image/x-icon, whatever the file's extension.
            fileContent.Headers.ContentType = new MediaTypeHeaderValue("image/x-icon");
            content.Add(fileContent, "file", Path.GetFileName(filePath));

            var response = await _httpClient.PostAsync($"https://launcher-api.example:5001/servers/icons", content);
            response.EnsureSuccessStatusCode();

            var result = await response.Content.ReadFromJsonAsync<ServerResourceDto>();
            if (result == null)
                throw new InvalidOperationException("La API no devolvió el icono subido");

            return result;
        }

        public async Task<List<ServerResourceDto>> ObtenerImagenesServidorAsync()
        {
            var url = $"https://launcher-api.example:5001/servers/images";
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

            var response = await _httpClient.PostAsync($"https://launcher-api.example:5001/servers/images", content);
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
                var url = $"https://launcher-api.example:5001/servers/covers";
                var result = await _httpClient.GetFromJsonAsync<List<ServerResourceDto>>(url);
                return result ?? new List<ServerResourceDto>();
            }
            catch (Exception)
            {
                // Any failure, HTTP or JSON, yields an empty list, so a failed request looks the
                // same as a server with no covers.
                return new List<ServerResourceDto>();
            }
        }

        public async Task<ServerResourceDto> SubirPortadaServidorAsync(string filePath)
        {
            if (!File.Exists(filePath))
                throw new FileNotFoundException("No existe la imagen", filePath);

            var fileExtension = Path.GetExtension(filePath);

            using var content = new MultipartFormDataContent();
            using var fileStream = File.OpenRead(filePath);
            var fileContent = new StreamContent(fileStream);

            // The content type follows the extension, so cover.PNG is sent as image/png and a .gif
            // or extensionless file as application/octet-stream.
            fileContent.Headers.ContentType = new MediaTypeHeaderValue(GetImageContentType(fileExtension));
            content.Add(fileContent, "file", Path.GetFileName(filePath));

            var response = await _httpClient.PostAsync($"https://launcher-api.example:5001/servers/covers", content);
            response.EnsureSuccessStatusCode();

            var result = await response.Content.ReadFromJsonAsync<ServerResourceDto>();
            if (result == null)
                throw new InvalidOperationException("La API no devolvió la portada subida");

            return result;
        }

        private string GetImageContentType(string extension)
        {
            // Lowercasing makes the match case-insensitive; the empty string that
            // Path.GetExtension returns for a file without an extension falls to the default.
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
            // Starting and stopping are POSTs with no body to the server's path, and success is
            // judged only by the status code.
            var response = await _httpClient.PostAsync($"https://launcher-api.example:5001/servers/{servidorId}/activate", null);
            response.EnsureSuccessStatusCode();
        }

        public async Task DesactivarServidorAsync(string servidorId)
        {
            var response = await _httpClient.PostAsync($"https://launcher-api.example:5001/servers/{servidorId}/deactivate", null);
            response.EnsureSuccessStatusCode();
        }

        public async Task AñadirArchivoConfigAsync(string servidorId, object payload)
        {
            var request = new HttpRequestMessage(
                HttpMethod.Post,
                $"https://launcher-api.example:5001/servers/{servidorId}/config-files"
            );

            // The payload can be any object and is serialized with default options, so its
            // property names go out exactly as declared.
            request.Content = new StringContent(
                System.Text.Json.JsonSerializer.Serialize(payload),
                System.Text.Encoding.UTF8,
                "application/json"
            );

            var response = await _httpClient.SendAsync(request);
            response.EnsureSuccessStatusCode();
        }

        public async Task QuitarArchivoConfigAsync(string servidorId, object payload)
        {
            // HttpClient.DeleteAsync cannot carry a body, so the request is built by hand to send
            // the JSON payload with a DELETE to the same path the add call uses.
            var request = new HttpRequestMessage(
                HttpMethod.Delete,
                $"https://launcher-api.example:5001/servers/{servidorId}/config-files"
            );

            request.Content = new StringContent(
                System.Text.Json.JsonSerializer.Serialize(payload),
                System.Text.Encoding.UTF8,
                "application/json"
            );

            var response = await _httpClient.SendAsync(request);
            response.EnsureSuccessStatusCode();
        }

        public async Task ActualizarRutaLogAsync(string servidorId, string rutaLog)
        {
            // An anonymous type keeps the snake_case property name, so the body is an object with
            // a single ruta_log field holding the path.
            var payload = new
            {
                ruta_log = rutaLog
            };

            var request = new HttpRequestMessage(
                HttpMethod.Put,
                $"https://launcher-api.example:5001/servers/{servidorId}/logs"
            );

            request.Content = new StringContent(
                System.Text.Json.JsonSerializer.Serialize(payload),
                System.Text.Encoding.UTF8,
                "application/json"
            );

            var response = await _httpClient.SendAsync(request);
            response.EnsureSuccessStatusCode();
        }


    }
    
}
