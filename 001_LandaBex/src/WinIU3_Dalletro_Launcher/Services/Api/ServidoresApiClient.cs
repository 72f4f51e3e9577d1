/*
 * Wraps the community's server web service: it reads server lists, reads and saves config files,
 * reads and clears logs, and starts, stops or updates a server. The simple server list has two
 * cache layers, a disk cache reached through ServidoresCacheHelper and the in-memory
 * ServidorCache. ObtenerServidoresSimpleConCacheAsync checks memory first, then calls
 * ObtenerServidoresSimpleDesdeApiAsync, which refreshes both layers. Every call shares the
 * injected HttpClient and its Authorization header. No method throws: failures are written to the
 * console and returned as null or false, so callers must check the result.
 */
using System.Collections.ObjectModel;
using System.Net.Http.Json;
using System.Text.Json;
using LandaBex.Domain;

namespace WinIU3_Dalletro_Launcher.Services.Api
{
    public class ServidoresApiClient
    {
        /// <summary>
        /// The client is shared with the caller, and the constructor rewrites its default headers,
        /// so every other user of the same instance sees the change.
        /// </summary>
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Only the content and last-lines endpoints build on this prefix; the other methods write
        /// the same address out in full.
        /// </summary>
        private const string BaseUrl = "https://api.launcher.example:5001/api/Servidores";

        public ServidoresApiClient(HttpClient httpClient)
        {
            _httpClient = httpClient;
            // Clearing first removes any headers set earlier on this HttpClient, so the
            // Authorization value below is the only default header it sends.
            _httpClient.DefaultRequestHeaders.Clear();
            _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer <API_TOKEN>");
        }

        /// <summary>
        /// Checks the disk cache first, and a non-null cached list is returned without any request.
        /// On a miss it downloads /simple, parses it without regard to case, and saves it back to
        /// disk; the in-memory ServidorCache is not touched here. Any failure gives null,
        /// cancellation included, since the general catch also takes OperationCanceledException.
        /// </summary>
        public async Task<List<ServidorSimpleDto>?> ObtenerServidoresSimpleAsync(CancellationToken ct = default)
        {
            try
            {
                // ✅ 1️⃣ INTENTAR DESDE CACHE
                var cached = await LandaBex.Helpers.Cache.ServidoresCacheHelper.TryGetAsync();
                if (cached is not null)
                {
                    Console.WriteLine("📦 Servidores cargados desde cache");
                    return cached;
                }

                var response = await _httpClient.GetAsync("https://api.launcher.example:5001/api/Servidores/simple", ct);
                // A non-2xx status throws HttpRequestException here, and the catch turns it into
                // null.
                response.EnsureSuccessStatusCode();

                var json = await response.Content.ReadAsStringAsync(ct);

                var options = new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                };

                // A JSON body that is the literal null deserializes to null, which skips the save
                // and is returned as is.
                var servidores = JsonSerializer.Deserialize<List<ServidorSimpleDto>>(json, options);

                if (servidores is not null)
                    await LandaBex.Helpers.Cache.ServidoresCacheHelper.SaveAsync(servidores);

                Console.WriteLine("🌐 Servidores cargados desde API y cache actualizada");
                return servidores;
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error al obtener servidores simples: " + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Always goes to the API and skips the disk cache. On success it writes the list both to
        /// disk and to ServidorCache, passing the current Activos list, or an empty one when it is
        /// null, into Actualizar.
        /// </summary>
        public async Task<List<ServidorSimpleDto>?> ObtenerServidoresSimpleDesdeApiAsync(CancellationToken ct = default)
        {
            try
            {
                var response = await _httpClient.GetAsync("https://api.launcher.example:5001/api/Servidores/simple", ct);
                response.EnsureSuccessStatusCode();

                var json = await response.Content.ReadAsStringAsync(ct);

                var options = new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                };

                var servidores = JsonSerializer.Deserialize<List<ServidorSimpleDto>>(json, options);

                if (servidores is not null)
                {
                    // 🔥 Guardar en cache
                    await LandaBex.Helpers.Cache.ServidoresCacheHelper.SaveAsync(servidores);

                    // 🔥 Guardar en memoria (ServidorCache)
                    LandaBex.Domain.Cache.ServidorCache.Actualizar(servidores, LandaBex.Domain.Cache.ServidorCache.Activos ?? new List<UserGameActiveDto>());
                }

                Console.WriteLine("🌐 Servidores refrescados desde API y cache actualizada");
                return servidores;
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error al refrescar servidores simples: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Fetches the full server list with no caching. It deserializes with default options, so
        /// JSON property names must match ServidorDto's properties in case exactly. The observable
        /// collection can be bound directly to UI lists.
        /// </summary>
        public async Task<ObservableCollection<ServidorDto>?> ObtenerAllServidoresAsync(CancellationToken ct = default)
        {
            try
            {
                var response = await _httpClient.GetAsync("https://api.launcher.example:5001/api/Servidores/all", ct);
                response.EnsureSuccessStatusCode();

                var json = await response.Content.ReadAsStringAsync(ct);

                var servidores = JsonSerializer.Deserialize<ObservableCollection<ServidorDto>>(json);

                return servidores;
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error al obtener servidores simples: " + ex.Message);
                return null;
            }
        }




        /// <summary>
        /// Reads from memory first: it returns ServidorCache.ServidoresLowInfo when that is present
        /// and not expired, and otherwise refreshes through ObtenerServidoresSimpleDesdeApiAsync.
        /// </summary>
        public async Task<List<ServidorSimpleDto>?> ObtenerServidoresSimpleConCacheAsync(CancellationToken ct = default)
        {
            // 1) Intentar desde memoria si no está caducada
            if (!LandaBex.Domain.Cache.ServidorCache.EstaCaducada &&
                LandaBex.Domain.Cache.ServidorCache.ServidoresLowInfo != null)
            {
                Console.WriteLine("[Cache] Servidores simples obtenidos desde memoria.");
                return LandaBex.Domain.Cache.ServidorCache.ServidoresLowInfo;
            }

            // 2) Refrescar desde API
            Console.WriteLine("[API] Solicitando servidores simples desde la API...");

            // A failed refresh returns null, which is passed on to the caller and leaves the
            // in-memory cache as it was.
            var servidores = await ObtenerServidoresSimpleDesdeApiAsync(ct);
            if (servidores is null)
                return null;

            // 3) Mantener caché y contexto intactos: refrescar selección contra el catálogo actual
            LandaBex.Domain.Cache.ServidorCache.Actualizar(
                servidores,
                LandaBex.Domain.Cache.ServidorCache.Activos ?? new List<UserGameActiveDto>()
            );

            return servidores;
        }

        /// <summary>
        /// Lists a server's config files. ReadFromJsonAsync uses the web defaults (case-insensitive
        /// names, camelCase), unlike ObtenerAllServidoresAsync. No cancellation token is accepted.
        /// </summary>
        public async Task<List<ServidorConfigArchivoDto>?> ObtenerConfigsAsync(string servidorId)
        {
            try
            {
                var response = await _httpClient.GetAsync($"https://api.launcher.example:5001/api/Servidores/{servidorId}/config");
                response.EnsureSuccessStatusCode();

                return await response.Content.ReadFromJsonAsync<List<ServidorConfigArchivoDto>>();
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Error al obtener configs: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Fetches one file's content by its numeric id from BaseUrl/config/{archivoId}/contenido;
        /// any failure gives null.
        /// </summary>
        public async Task<ServidorConfigContenidoDto> ObtenerContenidoAsync(int archivoId)
        {
            try
            {
                var response = await _httpClient.GetAsync($"{BaseUrl}/config/{archivoId}/contenido");
                response.EnsureSuccessStatusCode();

                return await response.Content.ReadFromJsonAsync<ServidorConfigContenidoDto>();
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Error al leer config {archivoId}: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Sends the whole DTO as JSON in a PUT, so the target file is identified only by what the
        /// DTO carries. True means a 2xx status; an exception or a non-2xx reply gives false and
        /// keeps no detail.
        /// </summary>
        public async Task<bool> GuardarContenidoAsync(ServidorConfigContenidoDto dto)
        {
            try
            {
                var response = await _httpClient.PutAsJsonAsync($"https://api.launcher.example:5001/api/Servidores/config/contenido", dto);
                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error al guardar config: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns the whole log as raw text, not JSON. Failure gives null, so an empty string
        /// means an empty log rather than an error.
        /// </summary>
        public async Task<string?> ObtenerLogAsync(string servidorId, CancellationToken ct = default)
        {
            try
            {
                var response = await _httpClient.GetAsync($"https://api.launcher.example:5001/api/Servidores/{servidorId}/log/contenido", ct);
                response.EnsureSuccessStatusCode();

                var contenido = await response.Content.ReadAsStringAsync(ct);
                return contenido;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Error al obtener log del servidor {servidorId}: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// lineas goes into the query string unchecked; for example, 200 gives
        /// .../{servidorId}/log/contenido/ultimas?lineas=200, and any limit on the value is left to
        /// the service.
        /// </summary>
        public async Task<string?> ObtenerUltimasLineasLogAsync(string servidorId, int lineas, CancellationToken ct = default)
        {
            try
            {
                var response = await _httpClient.GetAsync($"{BaseUrl}/{servidorId}/log/contenido/ultimas?lineas={lineas}", ct);
                response.EnsureSuccessStatusCode();

                return await response.Content.ReadAsStringAsync(ct);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Error al obtener últimas {lineas} líneas del log del servidor {servidorId}: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Sends a DELETE to the log resource; true only for a 2xx reply.
        /// </summary>
        public async Task<bool> LimpiarLogAsync(string servidorId, CancellationToken ct = default)
        {
            try
            {
                var response = await _httpClient.DeleteAsync($"https://api.launcher.example:5001/api/Servidores/{servidorId}/log", ct);
                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Error al limpiar log del servidor {servidorId}: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Start, stop and update are POSTs with no body to /iniciar, /detener and /actualizar.
        /// They report only whether the service answered with a 2xx status. They take no
        /// cancellation token, so they run until a reply or the HttpClient timeout.
        /// </summary>
        public async Task<bool> IniciarAsync(string servidorId)
        {
            try
            {
                var response = await _httpClient.PostAsync($"https://api.launcher.example:5001/api/Servidores/{servidorId}/iniciar", null);
                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error al iniciar servidor: " + ex.Message);
                return false;
            }
        }

        public async Task<bool> DetenerAsync(string servidorId)
        {
            try
            {
                var response = await _httpClient.PostAsync($"https://api.launcher.example:5001/api/Servidores/{servidorId}/detener", null);
                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error al detener servidor: " + ex.Message);
                return false;
            }
        }

        public async Task<bool> ActualizarAsync(string servidorId)
        {
            try
            {
                var response = await _httpClient.PostAsync($"https://api.launcher.example:5001/api/Servidores/{servidorId}/actualizar", null);
                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error al actualizar servidor: " + ex.Message);
                return false;
            }
        }


    }
}
