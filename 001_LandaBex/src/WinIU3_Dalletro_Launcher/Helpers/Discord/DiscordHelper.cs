/*
 * Polls the open Discord channels through DiscordApiClient, sending the last ETag it was given. It
 * reports a change only when the snapshot's serialized JSON differs from the last one it kept, so
 * identical content sent again by the service does not count as new.
 */
using System.Text.Json;
using System.Threading.Tasks;
using System.Threading;
using WinIU3_Dalletro_Launcher.Domain.Entities;
using WinIU3_Dalletro_Launcher.Services.Api;

namespace WinIU3_Dalletro_Launcher.Helpers.Discord
{
    public class DiscordHelper
    {
        private readonly DiscordApiClient _api;
        private string? _etag = null;
        private DiscordChannelsSnapshotDto? _lastSnapshot = null;
        private string? _lastJson = null;

        public DiscordHelper(DiscordApiClient api)
        {
            _api = api;
        }

        public async Task<(bool Changed, DiscordChannelsSnapshotDto? Snapshot)> FetchOpenChannelsAsync(CancellationToken ct = default)
        {
            var (changed, snap, newEtag) = await _api.ObtenerOpenChannelsAsync(_etag, ct);

            if (changed && snap != null)
            {
                var json = JsonSerializer.Serialize(snap);
                // When the JSON is equal, it returns the old snapshot without taking the new ETag,
                // so the next request still sends the previous one.
                if (json == _lastJson)
                    return (false, _lastSnapshot);

                _lastJson = json;
                _lastSnapshot = snap;
                _etag = newEtag ?? _etag;
                return (true, snap);
            }

            return (false, _lastSnapshot);
        }
    }
}
