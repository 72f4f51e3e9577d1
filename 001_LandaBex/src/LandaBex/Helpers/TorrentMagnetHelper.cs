using System;
using System.Collections.Generic;
using System.Linq;

namespace LandaBex.Helpers
{
    /// <summary>
    /// Añade a un enlace magnet los trackers públicos que aún no lleva (parámetros tr=).
    /// </summary>
    public static class TorrentMagnetHelper
    {
        private static readonly string[] TrackersPublicos =
        {
            "udp://tracker.opentrackr.org:1337/announce",
            "udp://open.stealth.si:80/announce",
            "udp://tracker.torrent.eu.org:451/announce",
            "udp://exodus.desync.com:6969/announce"
        };

        public static string EnsurePublicTrackers(string magnetUri)
        {
            if (string.IsNullOrWhiteSpace(magnetUri) || !magnetUri.StartsWith("magnet:?", StringComparison.OrdinalIgnoreCase))
                return magnetUri;

            var existentes = new HashSet<string>(
                magnetUri.Substring(8).Split('&', StringSplitOptions.RemoveEmptyEntries)
                    .Where(p => p.StartsWith("tr=", StringComparison.OrdinalIgnoreCase))
                    .Select(p => Uri.UnescapeDataString(p.Substring(3))),
                StringComparer.OrdinalIgnoreCase);

            foreach (var tracker in TrackersPublicos.Where(t => !existentes.Contains(t)))
                magnetUri += "&tr=" + Uri.EscapeDataString(tracker);

            return magnetUri;
        }
    }
}
