/*
 * Wraps the community endpoints of the backend: the paged feed and post lists, a single post,
 * publishing posts and comments, and checking for activity after given ids. Every method builds
 * its URL from one base address and sends it through the HttpClient whose headers the constructor
 * sets. Responses are read as JSON with case-insensitive property names. Failure handling differs
 * per method: the feed throws on a non-success status, and a single post comes back as null. The
 * list, publish and activity calls catch everything, log to the console and return an empty or
 * false result.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using LandaBex.Domain.Comunidad;
using WinIU3_Dalletro_Launcher.Services.Info;

namespace LandaBex.Services.Api
{
    public class ComunidadApiClient
    {
        private readonly HttpClient _http;
        private const string BaseUrl = "https://launcher-api.example:5001/api/Comunidad";

        public ComunidadApiClient(HttpClient httpClient)
        {
            _http = httpClient;
            // Clearing removes every default header already on the passed client, so the bearer
            // header set next is the only one left; each API client in these files does the same,
            // so one shared HttpClient keeps whatever the last constructor set.
            _http.DefaultRequestHeaders.Clear();
            _http.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Bearer",
                "YOUR_API_TOKEN");
        }

        public async Task<List<ComunidadPostFeedDto>> ObtenerFeedAsync(int page, int pageSize, CancellationToken ct = default)
        {
            string url = $"{BaseUrl}/feed?page={page}&pageSize={pageSize}";
            var res = await _http.GetAsync(url, ct);
            // A non-success status throws HttpRequestException here, so callers of the feed must
            // handle errors themselves, unlike the list and publish methods below.
            res.EnsureSuccessStatusCode();

            var json = await res.Content.ReadAsStringAsync(ct);
            return JsonSerializer.Deserialize<List<ComunidadPostFeedDto>>(json, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
        }

        public async Task<ComunidadPostCompletoDto?> ObtenerPostAsync(long postId, CancellationToken ct = default)
        {
            var res = await _http.GetAsync($"{BaseUrl}/post/{postId}", ct);
            // Any non-success status, including a post that does not exist, is reported as null
            // rather than as an exception; network errors still throw.
            if (!res.IsSuccessStatusCode) return null;

            var json = await res.Content.ReadAsStringAsync(ct);
            return JsonSerializer.Deserialize<ComunidadPostCompletoDto>(
                json,
                new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        public async Task<List<ComunidadPostListDto>> ObtenerPostsAsync(int page, int pageSize, CancellationToken ct = default)
        {
            try
            {
                string url = $"{BaseUrl}/posts?page={page}&pageSize={pageSize}";
                var response = await _http.GetAsync(url, ct);
                response.EnsureSuccessStatusCode();

                string json = await response.Content.ReadAsStringAsync(ct);
                var result = JsonSerializer.Deserialize<ComunidadPostsResponseDto>(json, new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                });

                // The endpoint wraps the posts in a response object; a null body or a null Posts
                // collection yields an empty list.
                return result?.Posts ?? new List<ComunidadPostListDto>();
            }
            catch (Exception ex)
            {
                // Catching Exception also catches OperationCanceledException, so a cancelled load
                // returns an empty list instead of throwing.
                System.Console.WriteLine("❌ Error cargando posts: " + ex.Message);
                return new List<ComunidadPostListDto>();
            }
        }

        public async Task<bool> EnviarComentarioAsync(long postId, string texto, CancellationToken ct = default)
        {
            try
            {
                // 🔥 Crear payload JSON automáticamente
                var payload = new { texto = texto };
                string json = JsonSerializer.Serialize(payload);

                var content = new StringContent(json, Encoding.UTF8, "application/json");

                // 🔥 USAR GAMERTAG DESDE SESIÓN (NO LO PASAMOS COMO PARÁMETRO)
                string? gamertag = WinIU3_Dalletro_Launcher.Services.Info.Session.Usuario.Gamertag;

                // The gamertag comes from the session, not from a parameter, and goes into the
                // query string as gametag; the body carries only the text, serialized as an object
                // with a single texto property.
                string url = $"{BaseUrl}/post/{postId}/comentario?gametag={Uri.EscapeDataString(gamertag ?? string.Empty)}";

                var response = await _http.PostAsync(url, content, ct);
                // Only the status code is checked and the response body is ignored; any exception,
                // including cancellation, becomes false.
                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error enviando comentario: " + ex.Message);
                return false;
            }
        }

        public async Task<bool> EnviarPostAsync(string gametag, ComunidadPostCompletoDto dto, CancellationToken ct = default)
        {
            try
            {
                // Serialized with default options, so the DTO's property names are sent exactly as
                // declared.
                string json = JsonSerializer.Serialize(dto);
                var content = new StringContent(json, Encoding.UTF8, "application/json");

                // The caller supplies the gametag, and Uri.EscapeDataString keeps spaces or
                // ampersands in it from breaking the query string.
                string url = $"https://launcher-api.example:5001/api/Comunidad/post?gametag={Uri.EscapeDataString(gametag)}";

                var response = await _http.PostAsync(url, content, ct);
                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error publicando post: " + ex.Message);
                return false;
            }
        }

        public async Task<ComunidadNovedadesDto> ObtenerNovedadesAsync(long desdePostId, long desdeComentarioId, CancellationToken ct = default)
        {
            try
            {
                // Both ids go into the query string unchanged, for example
                // desdePostId=40&desdeComentarioId=0.
                string url = $"{BaseUrl}/novedades" +
                            $"?desdePostId={desdePostId}&desdeComentarioId={desdeComentarioId}";

                var response = await _http.GetAsync(url, ct);
                response.EnsureSuccessStatusCode();

                string json = await response.Content.ReadAsStringAsync(ct);

                return JsonSerializer.Deserialize<ComunidadNovedadesDto>(json, new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                }) ?? new ComunidadNovedadesDto();
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error obteniendo novedades comunidad: " + ex.Message);
                // A failed request, bad JSON or a null body all yield an empty DTO, so a caller
                // checking repeatedly never gets an exception from this method.
                return new ComunidadNovedadesDto();
            }
        }
    }
}
