/*
 * Polls the service's snapshot of open voice channels with conditional HTTP requests. The caller
 * passes the ETag from its last reply and gets back whether new data came, the snapshot, and the
 * ETag to send next time. Statuses other than 304 and 404 are not caught here, so errors reach the
 * caller.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using WinIU3_Dalletro_Launcher.Domain.Entities;

namespace WinIU3_Dalletro_Launcher.Services.Api
{
    public class DiscordApiClient
    {
        private readonly HttpClient _httpClient;

        private const string BaseUrlDiscordOpenChannels = "https://api.launcher.example:5001/discord/open-channels";


        public DiscordApiClient(HttpClient httpClient)
        {
            _httpClient = httpClient;
            _httpClient.DefaultRequestHeaders.Clear();
            _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer <API_TOKEN>");
        }

        //Obtener Discord Open Channels
        public async Task<(bool NewData, DiscordChannelsSnapshotDto? Snapshot, string? Etag)>
        ObtenerOpenChannelsAsync(string? etag = null, CancellationToken ct = default)
        {
            using var req = new HttpRequestMessage(HttpMethod.Get, BaseUrlDiscordOpenChannels);

            if (!string.IsNullOrWhiteSpace(etag))
                req.Headers.TryAddWithoutValidation("If-None-Match", etag);

            // ResponseHeadersRead returns once the headers arrive, so the status checks run before
            // the body is read.
            using var resp = await _httpClient.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, ct);

            // 304 means nothing changed; the ETag passed in is handed back so the caller keeps
            // sending it.
            if (resp.StatusCode == HttpStatusCode.NotModified)
                return (false, null, etag);

            // 404 hands back a null ETag, so the next call goes out without If-None-Match.
            if (resp.StatusCode == HttpStatusCode.NotFound)
                return (false, null, null);

            resp.EnsureSuccessStatusCode();

            var json = await resp.Content.ReadAsStringAsync(ct);
            var snap = JsonSerializer.Deserialize<DiscordChannelsSnapshotDto>(json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            // The tag keeps its surrounding quotes, which is the form If-None-Match takes back.
            var newEtag = resp.Headers.ETag?.Tag;

            return (true, snap, newEtag);
        }

    }
}
