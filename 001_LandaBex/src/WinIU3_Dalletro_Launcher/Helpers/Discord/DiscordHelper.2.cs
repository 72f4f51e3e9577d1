/*
 * Wraps DiscordApiClient to poll open channels with ETag caching and content deduplication. It
 * keeps the last ETag, snapshot and serialized JSON between calls, so one instance has to be
 * reused across polls for either check to work.
 */
using System.Threading;
using System.Threading.Tasks;
using WinIU3_Dalletro_Launcher.Services.Api;
using WinIU3_Dalletro_Launcher.Domain.Entities;
using System.Text.Json;

namespace WinIU3_Dalletro_Launcher.Helpers.Discord
{
    public class DiscordHelper
    {
        private readonly DiscordApiClient _api;

        private string? _etag;
        private DiscordChannelsSnapshotDto? _lastSnapshot;
        private string? _lastJson;

        public DiscordHelper(DiscordApiClient api)
        {
            _api = api;
        }

        /// <summary>
        /// Devuelve (changed, snapshot) - changed true si hay datos nuevos (no 304 y no duplicados)
        /// </summary>
        public async Task<(bool changed, DiscordChannelsSnapshotDto? snapshot)> FetchOpenChannelsAsync(CancellationToken ct = default)
        {
            // The stored ETag is sent so the API can report no change; in that case the cached
            // snapshot is returned at the end.
            var (changed, snap, newEtag) = await _api.ObtenerOpenChannelsAsync(_etag, ct);

            if (changed && snap != null)
            {
                // serializa para comparar contenido
                var json = JsonSerializer.Serialize(snap);
                // A new response whose serialized form equals the previous one counts as
                // unchanged, and the ETag is not updated.
                if (json == _lastJson)
                {
                    // no hay nada nuevo en el contenido
                    return (false, _lastSnapshot);
                }

                _lastJson = json;
                _lastSnapshot = snap;
                // Keeps the old ETag if the response carried none.
                _etag = newEtag ?? _etag;
                return (true, snap);
            }

            return (false, _lastSnapshot);
        }
    }
}
