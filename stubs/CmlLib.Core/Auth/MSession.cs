// Stand-in for the CmlLib.Core package (not served by any registry here): an offline player
// session (name-based UUID, no account sign-in).
using System.Security.Cryptography;
using System.Text;

namespace CmlLib.Core.Auth
{
    public class MSession
    {
        internal string? Username { get; set; }
        internal string? UUID { get; set; }
        internal string? AccessToken { get; set; }

        public static MSession CreateOfflineSession(string username)
        {
            // Name-based UUID (version 3) of "OfflinePlayer:<name>", the id an offline-mode server
            // gives the same player name.
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes("OfflinePlayer:" + username));
            hash[6] = (byte)((hash[6] & 0x0f) | 0x30);
            hash[8] = (byte)((hash[8] & 0x3f) | 0x80);
            return new MSession
            {
                Username = username,
                UUID = Convert.ToHexString(hash).ToLowerInvariant(),
                AccessToken = "offline"
            };
        }
    }
}
