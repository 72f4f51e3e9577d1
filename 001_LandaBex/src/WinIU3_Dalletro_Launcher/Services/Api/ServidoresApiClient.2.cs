/*
 * Manages game servers: lists them, reads and saves their config files, reads and clears logs, and
 * starts, stops and updates them. The simple server list passes through two caches.
 * ObtenerServidoresSimpleConCacheAsync checks the in-memory ServidorCache first. It then falls
 * back to ObtenerServidoresSimpleAsync, which checks ServidoresCacheHelper before calling the API
 * and stores what it gets there. Every other method goes straight to the service. Each one catches
 * its exceptions, logs them and returns null or false, and the command methods report only whether
 * the status was 2xx.
 */
using LandaBex.Domain;
using LandaBex.Domain.Cache;
using LandaBex.Helpers.Cache;
using System.Collections.ObjectModel;
using System.Net.Http.Json;
using System.Text.Json;
using WinIU3_Dalletro_Launcher.Domain;



namespace WinIU3_Dalletro_Launcher.Services.Api
{
    public class ServidoresApiClient
    {
        private readonly HttpClient _httpClient;
        private const string BaseUrl = "https://api.launcher.example:5001/api/Servidores";

        public ServidoresApiClient(HttpClient httpClient)
        {
            _httpClient = httpClient;
            _httpClient.DefaultRequestHeaders.Clear();
            _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer <API_TOKEN>");

        }

        #region GET Simples
        /// <summary>
        /// While ServidoresCacheHelper yields a list, the API is never called and ct goes unused;
        /// when that cache expires is up to the helper.
        /// </summary>
        public async Task<List<ServidorSimpleDto>?> ObtenerServidoresSimpleAsync(CancellationToken ct = default)
        {
            try
            {
                // Intentar cargar desde cache
                var cached = await ServidoresCacheHelper.TryGetAsync();
                // Any non-null cached list, even an empty one, is returned as is.
                if (cached != null)
                {
                    Console.WriteLine("📦 Servidores cargados desde cache");
                    return cached;
                }

                // Si no hay cache, llamar API
                var response = await _httpClient.GetAsync($"{BaseUrl}/simple", ct);
                response.EnsureSuccessStatusCode();

                var json = await response.Content.ReadAsStringAsync(ct);
                var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                // A body of JSON null deserializes to null, which is neither stored nor treated as
                // an error; null is returned.
                var servidores = System.Text.Json.JsonSerializer.Deserialize<List<ServidorSimpleDto>>(json, options);

                // Guardar cache
                if (servidores != null)
                    await ServidoresCacheHelper.SaveAsync(servidores);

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
        /// Reads the full server records into an ObservableCollection, with no cache on this path.
        /// </summary>
        public async Task<ObservableCollection<ServidorDto>?> ObtenerAllServidoresAsync(CancellationToken ct = default)
        {
            try
            {
                var response = await _httpClient.GetAsync($"{BaseUrl}/all", ct);
                response.EnsureSuccessStatusCode();

                var json = await response.Content.ReadAsStringAsync(ct);
                // No options are passed here, so default name matching applies.
                var servidores = System.Text.Json.JsonSerializer.Deserialize<ObservableCollection<ServidorDto>>(json);

                return servidores;
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error al obtener servidores simples: " + ex.Message);
                return null;
            }
        }
        #endregion

        #region GET Simples con Cache en Memoria
        /// <summary>
        /// Memory first, then ObtenerServidoresSimpleAsync with its own cache, then the API.
        /// </summary>
        public async Task<List<ServidorSimpleDto>?> ObtenerServidoresSimpleConCacheAsync(CancellationToken ct = default)
        {
            // ✅ Primero intenta desde la cache en memoria
            if (!ServidorCache.EstaCaducada && ServidorCache.ServidoresLowInfo != null)
            {
                Console.WriteLine("[Cache] Servidores simples obtenidos desde memoria.");
                return ServidorCache.ServidoresLowInfo;
            }

            // ❌ Si caducó o no existe, pide a la API
            Console.WriteLine("[API] Solicitando servidores simples desde la API...");
            // A failure anywhere inside gives null, which is passed on to the caller and leaves
            // the in-memory cache as it was. A list is passed to ServidorCache.Actualizar along
            // with the cache's current Activos, or an empty list if there are none.
            var servidores = await ObtenerServidoresSimpleAsync(ct);
            if (servidores is null)
                return null;

            // ✅ Actualiza la cache en memoria
            ServidorCache.Actualizar(servidores, ServidorCache.Activos ?? new List<UserGameActiveDto>());

            return servidores;
        }

        #endregion

        /// <summary>
        /// servidorId goes into the path unescaped, and there is no cancellation token.
        /// </summary>
        public async Task<List<ServidorConfigArchivoDto>?> ObtenerConfigsAsync(string servidorId)
        {
            try
            {
                var response = await _httpClient.GetAsync($"{BaseUrl}/{servidorId}/config");
                response.EnsureSuccessStatusCode();

                // ReadFromJsonAsync uses web defaults, so camelCase names bind without extra
                // options.
                return await response.Content.ReadFromJsonAsync<List<ServidorConfigArchivoDto>>();
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error al obtener configs: " + ex.Message);
                return null;
            }
        }

        //OBTENER CONTENIDO CONFIG
        public async Task<ServidorConfigContenidoDto?> ObtenerContenidoAsync(int archivoId)
        {
            try
            {
                // Takes a numeric config id rather than a server id; the path sits under /config,
                // not under a server.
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



        public async Task<bool> GuardarContenidoAsync(ServidorConfigContenidoDto dto)
        {
            try
            {
                // PutAsJsonAsync sends dto with web defaults (camelCase names). True only for a
                // 2xx status, and a rejected save is not logged.
                var response = await _httpClient.PutAsJsonAsync($"{BaseUrl}/config/contenido", dto);
                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error al guardar config: " + ex.Message);
                return false;
            }
        }


        public async Task<string?> ObtenerLogAsync(string servidorId, CancellationToken ct = default)
        {
            try
            {
                // The log is returned as raw text, not parsed as JSON.
                var response = await _httpClient.GetAsync($"{BaseUrl}/{servidorId}/log/contenido", ct);
                response.EnsureSuccessStatusCode();

                return await response.Content.ReadAsStringAsync(ct);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Error al obtener log del servidor {servidorId}: {ex.Message}");
                return null;
            }
        }

        public async Task<string?> ObtenerUltimasLineasLogAsync(string servidorId, int lineas, CancellationToken ct = default)
        {
            try
            {
                // lineas is sent unchecked, so 200 asks for .../ultimas?lineas=200.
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

        public async Task<bool> LimpiarLogAsync(string servidorId, CancellationToken ct = default)
        {
            try
            {
                // True only for a 2xx status.
                var response = await _httpClient.DeleteAsync($"{BaseUrl}/{servidorId}/log", ct);
                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Error al limpiar log del servidor {servidorId}: {ex.Message}");
                return false;
            }
        }


        public async Task<bool> IniciarAsync(string servidorId)
        {
            try
            {
                // POST with no body; the path names the action. A non-2xx status returns false
                // without a console message, as in DetenerAsync and ActualizarAsync.
                var response = await _httpClient.PostAsync($"{BaseUrl}/{servidorId}/iniciar", null);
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
                var response = await _httpClient.PostAsync($"{BaseUrl}/{servidorId}/detener", null);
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
                // Like iniciar and detener, this takes no cancellation token, so the request
                // cannot be cancelled from here.
                var response = await _httpClient.PostAsync($"{BaseUrl}/{servidorId}/actualizar", null);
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
