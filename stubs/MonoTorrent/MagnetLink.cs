// Stand-in for the MonoTorrent package (not served by any registry here): parses a magnet URI
// (xt=urn:btih with a hex or base32 hash, dn, tr).
namespace MonoTorrent
{
    public sealed class MagnetLink
    {
        private MagnetLink(InfoHash hash, string? name, IReadOnlyList<string> trackers)
        {
            InfoHashes = new InfoHashes(hash);
            Name = name;
            AnnounceUrls = trackers;
        }

        public InfoHashes InfoHashes { get; }
        /// <summary>
        /// Name and AnnounceUrls are internal here, unlike the library's MagnetLink, which exposes
        /// them publicly.
        /// </summary>
        internal string? Name { get; }
        internal IReadOnlyList<string> AnnounceUrls { get; }

        public static MagnetLink Parse(string uri)
        {
            if (uri == null || !uri.StartsWith("magnet:?", StringComparison.OrdinalIgnoreCase))
                throw new FormatException("No es un enlace magnet.");

            InfoHash? hash = null;
            string? name = null;
            var trackers = new List<string>();
            foreach (var part in uri.Substring(8).Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = part.IndexOf('=');
                if (eq <= 0) continue;
                string key = part.Substring(0, eq).ToLowerInvariant();
                string value = Uri.UnescapeDataString(part.Substring(eq + 1).Replace('+', ' '));
                // Only xt=urn:btih is recognised, so a link that carries only a v2 urn:btmh hash
                // has no hash and makes Parse throw, unlike the library, which parses such hashes.
                if (key == "xt" && value.StartsWith("urn:btih:", StringComparison.OrdinalIgnoreCase))
                    hash = new InfoHash(DecodeHash(value.Substring(9)));
                else if (key == "dn")
                    name = value;
                else if (key == "tr")
                    trackers.Add(value);
            }

            if (hash == null)
                throw new FormatException("El enlace magnet no tiene un info hash BitTorrent (xt=urn:btih).");
            return new MagnetLink(hash, name, trackers);
        }

        private static byte[] DecodeHash(string text)
        {
            if (text.Length == 40)
                return Convert.FromHexString(text);
            if (text.Length == 32)
            {
                const string alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";
                var result = new byte[20];
                int buffer = 0, bits = 0, index = 0;
                foreach (char c in text.ToUpperInvariant())
                {
                    int v = alphabet.IndexOf(c);
                    if (v < 0) throw new FormatException("Info hash base32 no válido.");
                    buffer = (buffer << 5) | v;
                    bits += 5;
                    if (bits >= 8)
                    {
                        result[index++] = (byte)(buffer >> (bits - 8));
                        bits -= 8;
                    }
                }
                return result;
            }
            throw new FormatException("Longitud de info hash no válida.");
        }
    }
}
