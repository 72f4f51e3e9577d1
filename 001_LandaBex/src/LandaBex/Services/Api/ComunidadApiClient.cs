/*
 * Wraps an HttpClient to call a community REST endpoint. It reads the feed, paged post lists, a
 * single post with its comments and new activity after given ids, and it sends comments and posts.
 * Each method builds a URL from BaseUrl with path or query values, sends one request and
 * deserializes the JSON body into Domain.Comunidad DTOs, matching property names without regard to
 * case. The constructor changes the injected client's default headers, so every later call through
 * that client carries its Authorization header. Failures are handled differently by method: the
 * feed throws, the single post returns null, and the rest log to the console and return an empty
 * result or false.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace LandaBex.Services.Api
{
    public class ComunidadApiClient
    {
        private const string BaseUrl = "https://dalletro.example:5001/api/Comunidad";
        private readonly HttpClient _http;


        public ComunidadApiClient(HttpClient httpClient)
        {
            _http = httpClient;
            // Clear removes any default headers the caller had already set on this HttpClient
            // before the bearer header is added.
            _http.DefaultRequestHeaders.Clear();
            _http.DefaultRequestHeaders.Authorization =
            new AuthenticationHeaderValue(
            "Bearer",
            "YOUR_API_TOKEN");
        }

        // =====================================================
        // FEED SOCIAL
        // =====================================================

        public async Task<List<Domain.Comunidad.ComunidadPostFeedDto>?> ObtenerFeedAsync(
            int page,
            int pageSize,
            CancellationToken ct = default)
        {
            string url = $"{BaseUrl}/feed?page={page}&pageSize={pageSize}";

            // Neither a failed status nor cancellation is caught here. EnsureSuccessStatusCode
            // throws HttpRequestException for any non-2xx status, so callers of the feed must
            // handle exceptions themselves.
            HttpResponseMessage res = await _http.GetAsync(url, ct);
            res.EnsureSuccessStatusCode();

            string json = await res.Content.ReadAsStringAsync(ct);

            // Returns null if the body is the JSON literal null. Case-insensitive matching lets a
            // key "id" fill a property Id.
            return JsonSerializer.Deserialize<
                List<Domain.Comunidad.ComunidadPostFeedDto>>(
                json,
                new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                });
        }

        // =====================================================
        // POST COMPLETO + COMENTARIOS
        // =====================================================

        public async Task<Domain.Comunidad.ComunidadPostCompletoDto?> ObtenerPostAsync(
            long postId,
            CancellationToken ct = default)
        {
            HttpResponseMessage res = await _http.GetAsync(
                $"{BaseUrl}/post/{postId}",
                ct);

            // A non-success status yields null instead of an exception, but transport errors and
            // cancellation still throw because nothing here catches them.
            if (!res.IsSuccessStatusCode)
                return null;

            string json = await res.Content.ReadAsStringAsync(ct);

            return JsonSerializer.Deserialize<
                Domain.Comunidad.ComunidadPostCompletoDto>(
                json,
                new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                });
        }
        public async Task<List<Domain.Comunidad.ComunidadPostListDto>> ObtenerPostsAsync(
            int page,
            int pageSize,
            CancellationToken ct = default)
        {
            try
            {
                string url = $"{BaseUrl}/posts?page={page}&pageSize={pageSize}";
                HttpResponseMessage response = await _http.GetAsync(url, ct);
                response.EnsureSuccessStatusCode();

                string json = await response.Content.ReadAsStringAsync(ct);

                // This endpoint wraps the list in an object read through its Posts property, while
                // the feed deserializes a bare array.
                Domain.Comunidad.ComunidadPostsResponseDto? result = 
                    JsonSerializer.Deserialize<Domain.Comunidad.ComunidadPostsResponseDto>(json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });

                // A null body and a null Posts both fall back to an empty list, so this method
                // never returns null.
                return result?.Posts ?? new List<Domain.Comunidad.ComunidadPostListDto>();
            }
            catch (Exception ex)
            {
                // Every failure is swallowed here, including cancellation, which is an Exception,
                // and turns into an empty list. Callers therefore cannot tell an error from an
                // empty page.
                Console.WriteLine("❌ Error cargando posts: " + ex.Message);
                return new List<Domain.Comunidad.ComunidadPostListDto>();
            }
        }

        public async Task<bool> EnviarComentarioAsync(
            long postId,
            string texto,
            CancellationToken ct = default)
        {
            try
            {
                // Serialized with default options, so the body is {"texto":"..."} with the name
                // kept lowercase as declared.
                var payload = new { texto = texto };
                string json = JsonSerializer.Serialize(payload);
                var content = new StringContent(json, Encoding.UTF8, "application/json");

                // The gamertag comes from the static session, not a parameter, and a null value is
                // sent as an empty gametag. EscapeDataString percent-encodes characters such as a
                // space (%20) or &.
                string url = $"{BaseUrl}/post/{postId}/comentario?gametag={Uri.EscapeDataString(WinIU3_Dalletro_Launcher.Services.Info.Session.Usuario.Gamertag ?? string.Empty)}";
                HttpResponseMessage response = await _http.PostAsync(url, content, ct);

                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error enviando comentario: " + ex.Message);
                return false;
            }
        }

        // ==========================================
        // 🚀 NUEVO: Guardar publicación en el hosting
        // ==========================================
        public async Task<bool> EnviarPostAsync(
            string gametag,
            Domain.Comunidad.ComunidadPostCompletoDto dto,
            CancellationToken ct = default)
        {
            try
            {
                string json = JsonSerializer.Serialize(dto);

                var content = new StringContent(
                    json,
                    System.Text.Encoding.UTF8,
                    "application/json");

                // This literal equals BaseUrl followed by /post. The gamertag comes from the
                // caller, and a null one makes EscapeDataString throw, which the catch turns into
                // false.
                string url =
                    "https://dalletro.example:5001/api/Comunidad/post" +
                    "?gametag=" + Uri.EscapeDataString(gametag);

                HttpResponseMessage response =
                    await _http.PostAsync(url, content, ct);

                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error publicando post: " + ex.Message);
                return false;
            }
        }
        public async Task<Domain.Comunidad.ComunidadNovedadesDto> ObtenerNovedadesAsync(
            long desdePostId,
            long desdeComentarioId,
            CancellationToken ct = default)
        {
            try
            {
                // For example, desdePostId 120 and desdeComentarioId 0 produce
                // .../novedades?desdePostId=120&desdeComentarioId=0.
                string url =
                    $"{BaseUrl}/novedades" +
                    $"?desdePostId={desdePostId}" +
                    $"&desdeComentarioId={desdeComentarioId}";

                HttpResponseMessage response =
                    await _http.GetAsync(
                        url,
                        ct);

                response.EnsureSuccessStatusCode();

                string json =
                    await response.Content.ReadAsStringAsync(
                        ct);

                // A JSON null body falls back to an empty DTO, the same result as the catch path,
                // so callers never get null.
                return JsonSerializer.Deserialize<Domain.Comunidad.ComunidadNovedadesDto>(
                        json,
                        new JsonSerializerOptions
                        {
                            PropertyNameCaseInsensitive = true
                        })
                       ?? new Domain.Comunidad.ComunidadNovedadesDto();
            }
            catch (Exception ex)
            {
                Console.WriteLine(
                    "❌ Error obteniendo novedades comunidad: "
                    + ex.Message);

                return new Domain.Comunidad.ComunidadNovedadesDto();
            }
        }
    }
}
