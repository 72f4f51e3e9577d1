/*
 * Starts and stops arcade games on a channel through one REST endpoint. The start call posts a
 * serialized request and parses the reply, and the stop call posts to the session's stop URL. Both
 * read the body before checking the status, so a failure can carry the server's own message in an
 * InvalidOperationException.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using LandaBex.Models.Arcade;

namespace LandaBex.Services.Api;

public sealed class InutilArcadeChannelApiClient
{
    private readonly HttpClient _httpClient;
    private const string BaseUrl = "https://arcade.gameservers.example/api/channel-games";

    public InutilArcadeChannelApiClient(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    public async Task<StartChannelGameResponse?> StartChannelGameAsync(
        StartChannelGameRequest request,
        CancellationToken ct = default)
    {
        var json = JsonSerializer.Serialize(request);
        using var content = new StringContent(json, Encoding.UTF8, "application/json");
        using var response = await _httpClient.PostAsync(BaseUrl, content, ct);
        var responseBody = await response.Content.ReadAsStringAsync(ct);

        // On failure the body text becomes the exception message; a blank body gives the numeric
        // status instead, e.g. "InutilArcade respondio 503.".
        if (!response.IsSuccessStatusCode)
            throw new InvalidOperationException(
                string.IsNullOrWhiteSpace(responseBody)
                    ? $"InutilArcade respondio {(int)response.StatusCode}."
                    : responseBody);

        // Names match case-insensitively; a body of JSON null returns null, and an empty
        // successful body throws JsonException.
        return JsonSerializer.Deserialize<StartChannelGameResponse>(responseBody, new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true
        });
    }

    public async Task StopChannelGameAsync(string sessionId, CancellationToken ct = default)
    {
        // A blank sessionId returns without sending any request; otherwise the id is escaped into
        // the path.
        if (string.IsNullOrWhiteSpace(sessionId))
            return;

        using var response = await _httpClient.PostAsync(
            $"{BaseUrl}/{Uri.EscapeDataString(sessionId)}/stop",
            null,
            ct);

        var responseBody = await response.Content.ReadAsStringAsync(ct);
        if (!response.IsSuccessStatusCode)
            throw new InvalidOperationException(
                string.IsNullOrWhiteSpace(responseBody)
                    ? $"InutilArcade respondio {(int)response.StatusCode}."
                    : responseBody);
    }
}
