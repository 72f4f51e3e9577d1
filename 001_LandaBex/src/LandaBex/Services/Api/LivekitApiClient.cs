/*
 * Talks to the voice-chat back-end: it fetches access tokens, creates invites, lists rooms, merges
 * their participants and removes a participant from a room. Unlike the server client, most
 * failures come back as null, false or an empty list rather than exceptions.
 * GetActiveParticipantsAsync builds on GetRoomsAsync, so a failed room listing also yields no
 * participants. The request and response classes at the end fix the JSON field names of the invite
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json.Serialization;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using LandaBex.Models.Voip;

namespace LandaBex.Services.Api;

public class LivekitApiClient
{
    private readonly HttpClient _http;
    private const string BaseUrl = "https://gameservers.example:5001/api/livekit";

    public LivekitApiClient(HttpClient httpClient)
    {
        _http = httpClient;

        // Replaces any default headers on the injected HttpClient with this bearer token, which
        // then applies to every request sent through that instance.
        _http.DefaultRequestHeaders.Clear();
        _http.DefaultRequestHeaders.Authorization =
            new System.Net.Http.Headers.AuthenticationHeaderValue(
                "Bearer",
                "YOUR_API_TOKEN");
    }

    public async Task<string?> ObtenerTokenAsync(string nick, string room, CancellationToken ct = default)
    {
        var url = $"{BaseUrl}/token?nick={Uri.EscapeDataString(nick)}&room={Uri.EscapeDataString(room)}";

        var response = await _http.GetAsync(url, ct);
        // A non-success status returns null; a successful body without a "token" property throws
        // KeyNotFoundException from GetProperty.
        if (!response.IsSuccessStatusCode)
            return null;

        var json = await response.Content.ReadAsStringAsync(ct);

        using var doc = JsonDocument.Parse(json);

        return doc.RootElement.GetProperty("token").GetString();
    }

    public async Task<LivekitInviteResponse?> CrearInvitacionAsync(
        string nick,
        string room,
        bool permanente,
        int? duracionMinutos,
        CancellationToken ct = default)
    {
        // The duration is dropped for permanent invites: permanente true with 30 gives TtlMinutes
        // null, while false with 30 gives 30.
        var request = new LivekitInviteRequest
        {
            Nick = nick,
            Room = room,
            Permanent = permanente,
            TtlMinutes = permanente ? null : duracionMinutos
        };

        var response = await _http.PostAsJsonAsync($"{BaseUrl}/invites", request, ct);
        // Any non-success status returns null, so callers get no status or message for a rejected
        // invite.
        if (!response.IsSuccessStatusCode)
            return null;

        return await response.Content.ReadFromJsonAsync<LivekitInviteResponse>(new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true
        }, ct);
    }

    public async Task<List<RoomDto>> GetRoomsAsync(CancellationToken ct = default)
    {
        var url = $"{BaseUrl}/rooms";

        var response = await _http.GetAsync(url, ct);
        // A non-success status gives an empty list, as does a body of JSON null.
        if (!response.IsSuccessStatusCode)
            return new List<RoomDto>();

        var json = await response.Content.ReadAsStringAsync(ct);

        return JsonSerializer.Deserialize<List<RoomDto>>(
                   json,
                   new JsonSerializerOptions { PropertyNameCaseInsensitive = true }
               )
               ?? new List<RoomDto>();
    }

    public async Task<List<ParticipantDto>> GetActiveParticipantsAsync(CancellationToken ct = default)
    {
        var rooms = await GetRoomsAsync(ct);

        var participantes = new List<ParticipantDto>();

        foreach (var room in rooms)
        {
            foreach (var p in room.Participants)
            {
                // Participants are deduplicated by Identity across rooms, keeping the first one
                // seen. For example, room A with u1 and u2 plus room B with u1 gives u1 from A,
                // then u2.
                if (!participantes.Any(x => x.Identity == p.Identity))
                    participantes.Add(p);
            }
        }

        return participantes;
    }

    public async Task<bool> ExpulsarParticipanteAsync(string room, string identity, CancellationToken ct = default)
    {
        // A blank room or identity returns false without any request. Both are escaped into the
        // path, e.g. "sala 1" becomes sala%201.
        if (string.IsNullOrWhiteSpace(room) || string.IsNullOrWhiteSpace(identity))
            return false;

        var encodedRoom = Uri.EscapeDataString(room);
        var encodedIdentity = Uri.EscapeDataString(identity);
        var url = $"{BaseUrl}/rooms/{encodedRoom}/participants/{encodedIdentity}/remove";

        var response = await _http.PostAsync(url, null, ct);
        return response.IsSuccessStatusCode;
    }
}

/// <summary>
/// The explicit names shape the invite body, e.g.
/// {"nick":"n","room":"r","permanent":true,"ttlMinutes":null}; a null TtlMinutes is written out as
/// null.
/// </summary>
public sealed class LivekitInviteRequest
{
    [JsonPropertyName("nick")]
    public string Nick { get; set; } = string.Empty;

    [JsonPropertyName("room")]
    public string Room { get; set; } = string.Empty;

    [JsonPropertyName("permanent")]
    public bool Permanent { get; set; }

    [JsonPropertyName("ttlMinutes")]
    public int? TtlMinutes { get; set; }
}

public sealed class LivekitInviteResponse
{
    [JsonPropertyName("url")]
    public string Url { get; set; } = string.Empty;

    [JsonPropertyName("room")]
    public string Room { get; set; } = string.Empty;

    [JsonPropertyName("nick")]
    public string Nick { get; set; } = string.Empty;

    /// <summary>
    /// Nullable so that a missing or null expiresAt deserializes without error.
    /// </summary>
    [JsonPropertyName("expiresAt")]
    public DateTimeOffset? ExpiresAt { get; set; }
}
