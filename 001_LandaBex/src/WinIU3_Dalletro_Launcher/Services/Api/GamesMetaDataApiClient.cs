/*
 * Reads and saves game metadata records. A record can be looked up by title through a query string
 * or by id through the path, and a record can be posted to the service to be stored. In all three
 * methods a non-success status gives null. GetByTituloAsync and UpsertAsync also catch exceptions
 * and log them. GetByIdAsync lets exceptions propagate and takes no cancellation token.
 */
using LandaBex.Domain;
using LandaBex.Models;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using WinIU3_Dalletro_Launcher.Domain;

namespace WinIU3_Dalletro_Launcher.Services.Api
{
    public class GamesMetaDataApiClient
    {
        private readonly HttpClient _httpClient;
        private const string BaseUrl = "https://api.launcher.example:5001/api/games/metadata";

        public GamesMetaDataApiClient(HttpClient httpClient)
        {
            _httpClient = httpClient;
            _httpClient.DefaultRequestHeaders.Clear();
            _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer <API_TOKEN>");
        }



        // GET by Titulo
        public async Task<JuegoMetadataDto?> GetByTituloAsync(string titulo, CancellationToken ct = default)
        {
            try
            {
                // EscapeDataString keeps spaces and symbols from breaking the query, so "A & B" is
                // sent as A%20%26%20B.
                var url = $"{BaseUrl}?titulo={Uri.EscapeDataString(titulo)}";
                var response = await _httpClient.GetAsync(url, ct);

                // Any non-2xx status, not-found included, returns null without a console message.
                if (!response.IsSuccessStatusCode)
                    return null;

                var json = await response.Content.ReadAsStringAsync(ct);
                return JsonSerializer.Deserialize<JuegoMetadataDto>(json, new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Error al obtener metadata de '{titulo}': {ex.Message}");
                return null;
            }
        }

        // GET by Id
        public async Task<JuegoMetadataDto?> GetByIdAsync(string id)
        {
            // The id is escaped like the title, but there is no try/catch here, so network errors
            // throw to the caller.
            var response = await _httpClient.GetAsync($"{BaseUrl}/{Uri.EscapeDataString(id)}");
            if (!response.IsSuccessStatusCode) return null;

            var json = await response.Content.ReadAsStringAsync();
            return System.Text.Json.JsonSerializer.Deserialize<JuegoMetadataDto>(json, new System.Text.Json.JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
        }

        // POST Upsert
        public async Task<JuegoMetadataDto?> UpsertAsync(JuegoMetadataDto juego, CancellationToken ct = default)
        {
            try
            {
                // The record is wrapped so the body is {"Juego": {...}}, with its properties named
                // as declared under default serializer options.
                var payload = new { Juego = juego };
                var json = System.Text.Json.JsonSerializer.Serialize(payload);

                var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
                var response = await _httpClient.PostAsync(BaseUrl, content, ct);

                if (!response.IsSuccessStatusCode)
                    return null;

                // ReadFromJsonAsync uses web defaults, which match names case-insensitively. An
                // empty or non-JSON reply throws and ends in null.
                return await response.Content.ReadFromJsonAsync<JuegoMetadataDto>(cancellationToken: ct);
            }
            catch (Exception ex)
            {
                // This message reads juego.Titulo, so it relies on the record passed in.
                Console.WriteLine($"❌ Error al subir metadata de '{juego.Titulo}': {ex.Message}");
                return null;
            }
        }
    }
}
