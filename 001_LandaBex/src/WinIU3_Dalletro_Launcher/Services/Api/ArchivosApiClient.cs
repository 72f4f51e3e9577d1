/*
 * Wraps the community web service's file endpoints: upload a share payload; list items in full, by
 * category, paged, latest, base entries or variants; fetch one item's details, bytes or image;
 * pick a random item; and delete. Every method builds a URL from the fixed base address and sends
 * it through the injected HttpClient, which carries the Authorization header added in the
 * constructor. JSON bodies are turned into model objects with case-insensitive name matching. No
 * failure reaches the caller: each method catches every exception, writes a console message and
 * returns null or false, so null means nothing usable came back.
 */
using LandaBex.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace WinIU3_Dalletro_Launcher.Services.Api
{
    public class ArchivosApiClient
    {
        /// <summary>
        /// The HttpClient passed in by the caller; the constructor changes its default headers, so
        /// every request sent from this class carries them.
        /// </summary>
        private readonly HttpClient _httpClient;
        private const string BaseUrl = "https://api.launcher.example:5001/api/Archivos";
        /// <summary>
        /// Template for category listings; ListarPorCategoriaAsync swaps the XXXX marker for the
        /// category text exactly as given.
        /// </summary>
        private const string BaseUrlArchivos = "https://api.launcher.example:5001/api/Archivos/categoria/XXXX";

        public ArchivosApiClient(HttpClient httpClient)
        {
            _httpClient = httpClient;
            // Clearing drops any default headers already set on this HttpClient before the
            // Authorization header is added. If one instance is given to several clients, each
            // constructor clears it and adds the same header again.
            _httpClient.DefaultRequestHeaders.Clear();
            _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer <API_TOKEN>");

        }

        //Obtener Categorias:
        public async Task<List<string>> ObtenerCategoriasLegibles()
        {
            // Built locally from the Categorias enum names with underscores turned into spaces, so
            // a name such as X_Y reads "X Y". No request is made and the task completes at once.
            return Enum.GetNames(typeof(Categorias)).Select(x => x.Replace("_", " ")).ToList();
        }

        public async Task<long?> SubirAsync(TorrentSharePayload dto, CancellationToken ct = default)
        {
            try
            {
                // The payload is serialized with default options, so the JSON names match the
                // property names as declared.
                var json = System.Text.Json.JsonSerializer.Serialize(dto);
                var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");

                var response = await _httpClient.PostAsync($"{BaseUrl}/subir", content, ct);
                // A non-success status throws HttpRequestException here, and the catch turns it
                // into null.
                response.EnsureSuccessStatusCode();

                var result = await response.Content.ReadFromJsonAsync<Dictionary<string, long>>(cancellationToken: ct);
                // A body of JSON null makes result null, which returns null. An object without an
                // "id" key makes the indexer throw KeyNotFoundException, which is also caught. So
                // null covers a failed upload, a cancelled one and an unexpected reply alike.
                return result?["id"];
            }
            catch (Exception ex)
            {
                // The catch also takes OperationCanceledException, so a cancelled token gives null
                // instead of an exception; the same holds in every method below.
                Console.WriteLine("❌ Error al subir archivo: " + ex.Message);
                return null;
            }
        }

        //Listar Archivos
        public async Task<List<CommunityDownloadItem>?> ListarAsync(CancellationToken ct = default)
        {
            try
            {
                // Requests the whole list in one unpaged response.
                var response = await _httpClient.GetAsync(BaseUrl, ct);
                response.EnsureSuccessStatusCode();

                var json = await response.Content.ReadAsStringAsync(ct);
                // Case-insensitive matching lets camelCase JSON names bind to the model's
                // PascalCase properties.
                var opts = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                return System.Text.Json.JsonSerializer.Deserialize<List<CommunityDownloadItem>>(json, opts);
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error al listar archivos: " + ex.Message);
                return null;
            }
        }

        public async Task<List<CommunityDownloadItem>?> GetLastFiles(int count, CancellationToken ct = default)
        {
            try
            {
                // count goes into the path unchecked, so 10 requests /last/10; what zero or a
                // negative count returns is decided by the service.
                var url = $"{BaseUrl}/last/{count}";
                var response = await _httpClient.GetAsync(url, ct);
                response.EnsureSuccessStatusCode();

                var json = await response.Content.ReadAsStringAsync(ct);
                var opts = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                return System.Text.Json.JsonSerializer.Deserialize<List<CommunityDownloadItem>>(json, opts);
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error al listar últimos archivos: " + ex.Message);
                return null;
            }
        }

        public async Task<List<CommunityDownloadItem>?> ListarPaginadoAsync(int page, int pageSize, CancellationToken ct = default)
        {
            try
            {
                // Page and size are sent unchecked as query values, so page 2 with pageSize 20
                // gives paginado?page=2&pageSize=20.
                var url = $"{BaseUrl}/paginado?page={page}&pageSize={pageSize}";
                var response = await _httpClient.GetAsync(url, ct);
                response.EnsureSuccessStatusCode();

                var json = await response.Content.ReadAsStringAsync(ct);
                return System.Text.Json.JsonSerializer.Deserialize<List<CommunityDownloadItem>>(
                    json, new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error al listar paginado: " + ex.Message);
                return null;
            }
        }

        public async Task<List<CommunityDownloadItem>?> ListarPorCategoriaPaginadoAsync(string categoria, int page, int pageSize, CancellationToken ct = default)
        {
            try
            {
                // categoria is placed in the path without escaping, so a '/' or '?' in it would
                // change the path or start the query.
                var url = $"{BaseUrl}/categoria/{categoria}/paginado?page={page}&pageSize={pageSize}";
                var response = await _httpClient.GetAsync(url, ct);
                response.EnsureSuccessStatusCode();

                var json = await response.Content.ReadAsStringAsync(ct);
                return System.Text.Json.JsonSerializer.Deserialize<List<CommunityDownloadItem>>(
                    json, new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error al listar por categoría paginado: " + ex.Message);
                return null;
            }
        }


        public async Task<List<CommunityDownloadItem>?> ListarPorCategoriaAsync(string Categoria, CancellationToken ct = default)
        {
            try
            {
                // Same unescaped substitution: category X becomes .../categoria/X.
                var Url = BaseUrlArchivos.Replace("XXXX", Categoria);

                var response = await _httpClient.GetAsync(Url, ct);
                response.EnsureSuccessStatusCode();

                var json = await response.Content.ReadAsStringAsync(ct);

                var opts = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                return System.Text.Json.JsonSerializer.Deserialize<List<CommunityDownloadItem>>(json, opts);
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error al listar archivos: " + ex.Message);
                return null;
            }
        }

        //Obtener informacion sobre un archivo
        public async Task<ArchivoInfoDto?> ObtenerInfoAsync(string id, CancellationToken ct = default)
        {
            try
            {
                // A non-success status, such as for an id the service does not know, throws and
                // ends in null.
                var response = await _httpClient.GetAsync($"{BaseUrl}/{id}", ct);
                response.EnsureSuccessStatusCode();

                var json = await response.Content.ReadAsStringAsync(ct);
                var opts = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                return System.Text.Json.JsonSerializer.Deserialize<ArchivoInfoDto>(json, opts);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Error al obtener info del archivo {id}: {ex.Message}");
                return null;
            }
        }

        //Descargar el Archivo
        public async Task<byte[]?> DescargarArchivoAsync(string id, CancellationToken ct = default)
        {
            try
            {
                var response = await _httpClient.GetAsync($"{BaseUrl}/{id}/archivo", ct);
                response.EnsureSuccessStatusCode();

                // The whole file is read into one in-memory array.
                return await response.Content.ReadAsByteArrayAsync(ct);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Error al descargar archivo {id}: {ex.Message}");
                return null;
            }
        }

        //Descargar la imagen
        public async Task<byte[]?> DescargarImagenAsync(string id, CancellationToken ct = default)
        {
            try
            {
                var response = await _httpClient.GetAsync($"{BaseUrl}/{id}/imagen", ct);
                // Unlike most methods here, a non-success status returns null without throwing or
                // logging; only transport errors and cancellation reach the catch.
                if (!response.IsSuccessStatusCode)
                    return null; // null = no hay imagen, pero no es un error

                return await response.Content.ReadAsByteArrayAsync(ct);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Error al descargar imagen {id}: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Looks an image up by title instead of id, posting the title as JSON to /nombre.
        /// </summary>
        public async Task<byte[]?> DescargarImagenPorNombreAsync(string titulo, CancellationToken ct = default)
        {
            try
            {
                // An anonymous type serializes under its property name as written, so the body is
                // {"Titulo": ...}.
                var payload = new { Titulo = titulo };
                var json = System.Text.Json.JsonSerializer.Serialize(payload);

                using var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
                var response = await _httpClient.PostAsync($"{BaseUrl}/nombre", content, ct);

                // Same quiet null on a non-success status as DescargarImagenAsync.
                if (!response.IsSuccessStatusCode)
                    return null; // null = no hay imagen, pero no es un error

                return await response.Content.ReadAsByteArrayAsync(ct);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Error al descargar imagen por nombre '{titulo}': {ex.Message}");
                return null;
            }
        }
        public async Task<bool> EliminarAsync(string id, CancellationToken ct = default)
        {
            try
            {
                var response = await _httpClient.DeleteAsync($"{BaseUrl}/{id}", ct);
                // True only for a 2xx status; the code itself is dropped, so a refused delete
                // gives false with no console message.
                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Error al eliminar archivo {id}: {ex.Message}");
                return false;
            }
        }

        public async Task<List<CommunityDownloadItem>?> ListarTorrentsBaseAsync(CancellationToken ct = default)
        {
            try
            {
                // Lists the entries from /principales. ListarVariantesAsync takes a numeric id and
                // lists the entries under /{id}/variantes.
                var url = $"{BaseUrl}/principales";
                var response = await _httpClient.GetAsync(url, ct);
                response.EnsureSuccessStatusCode();

                var json = await response.Content.ReadAsStringAsync(ct);
                var opts = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                return System.Text.Json.JsonSerializer.Deserialize<List<CommunityDownloadItem>>(json, opts);
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error al obtener torrents base: " + ex.Message);
                return null;
            }
        }

        public async Task<List<CommunityDownloadItem>?> ListarVariantesAsync(int id, CancellationToken ct = default)
        {
            try
            {
                // The id here is an int, while the other single-item methods take a string; both
                // become the same kind of path segment.
                var url = $"{BaseUrl}/{id}/variantes";
                var response = await _httpClient.GetAsync(url, ct);
                response.EnsureSuccessStatusCode();

                var json = await response.Content.ReadAsStringAsync(ct);
                return System.Text.Json.JsonSerializer.Deserialize<List<CommunityDownloadItem>>(
                    json, new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error al listar variantes: " + ex.Message);
                return null;
            }
        }

        public async Task<CommunityDownloadItem?> ObtenerRandomAsync(CancellationToken ct = default)
        {
            try
            {
                var url = $"{BaseUrl}/random";
                var response = await _httpClient.GetAsync(url, ct);
                response.EnsureSuccessStatusCode();

                var json = await response.Content.ReadAsStringAsync(ct);
                // Expects one JSON object, not an array; a body of JSON null gives null.
                return System.Text.Json.JsonSerializer.Deserialize<CommunityDownloadItem>(json, new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error al obtener archivo random: " + ex.Message);
                return null;
            }
        }
    }
}
