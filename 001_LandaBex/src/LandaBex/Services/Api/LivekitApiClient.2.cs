/*
 * Fetches voice-chat access tokens and the list of rooms with their participants from the backend,
 * then flattens those rooms into one list of distinct participants. A failed status code gives
 * null or an empty list rather than an exception.
 */
using LandaBex.Models.Voip;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;

namespace LandaBex.Services.Api
{
    public class LivekitApiClient
    {
        private readonly HttpClient _http;
        private const string BaseUrl = "https://launcher-api.example:5001/api/livekit";

        public LivekitApiClient(HttpClient httpClient)
        {
            _http = httpClient;
            _http.DefaultRequestHeaders.Clear();
            _http.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Bearer", "YOUR_API_TOKEN");
        }

        public async Task<string?> ObtenerTokenAsync(string nick, string room, CancellationToken ct = default)
        {
            string url = $"{BaseUrl}/token?nick={System.Uri.EscapeDataString(nick)}&room={System.Uri.EscapeDataString(room)}";
            var response = await _http.GetAsync(url, ct);

            if (!response.IsSuccessStatusCode)
                return null;

            string json = await response.Content.ReadAsStringAsync(ct);
            using var doc = JsonDocument.Parse(json);
            // Only the token property of the response is read; a body without it makes GetProperty
            // throw KeyNotFoundException.
            return doc.RootElement.GetProperty("token").GetString();
        }

        public async Task<List<RoomDto>> GetRoomsAsync(CancellationToken ct = default)
        {
            var url = "https://launcher-api.example:5001/api/livekit/rooms";
            var response = await _http.GetAsync(url, ct);

            if (!response.IsSuccessStatusCode)
                return new List<RoomDto>();

            var json = await response.Content.ReadAsStringAsync(ct);
            return JsonSerializer.Deserialize<List<RoomDto>>(json, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            }) ?? new List<RoomDto>();
        }

        public async Task<List<ParticipantDto>> GetActiveParticipantsAsync(CancellationToken ct = default)
        {
            // A failed room request already came back as an empty list, so this method then
            // returns an empty list too.
            var rooms = await GetRoomsAsync(ct);
            var participantes = new List<ParticipantDto>();

            foreach (var room in rooms)
            {
                foreach (var p in room.Participants)
                {
                    // Participants are deduplicated by Identity and the first one met is kept:
                    // rooms A{x, y} and B{y, z} give x, y, z, so a participant listed in two rooms
                    // appears once, with the entry from the first room.
                    if (!participantes.Any(x => x.Identity == p.Identity))
                        participantes.Add(p);
                }
            }

            return participantes;
        }
    }
}
