// Stand-in for the MonoTorrent package (not served by any registry here): the v1 (SHA-1) info hash
// of a torrent, compared by value.
namespace MonoTorrent
{
    public sealed class InfoHash : IEquatable<InfoHash>
    {
        private readonly byte[] _hash;

        internal InfoHash(byte[] hash)
        {
            // Only 20-byte SHA-1 hashes are accepted, unlike the library's InfoHash, which also
            // holds 32-byte v2 hashes.
            if (hash.Length != 20)
                throw new ArgumentException("Un info hash v1 tiene 20 bytes.", nameof(hash));
            _hash = hash;
        }

        internal byte[] Bytes => _hash;

        internal string ToHex() => Convert.ToHexString(_hash);

        public bool Equals(InfoHash? other) => other is not null && _hash.AsSpan().SequenceEqual(other._hash);
        public override bool Equals(object? obj) => Equals(obj as InfoHash);
        public override int GetHashCode() => BitConverter.ToInt32(_hash, 0);
        public override string ToString() => ToHex();

        public static bool operator ==(InfoHash? a, InfoHash? b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(InfoHash? a, InfoHash? b) => !(a == b);
    }

    public sealed class InfoHashes
    {
        internal InfoHashes(InfoHash? v1) { V1 = v1; }

        public InfoHash? V1 { get; }
    }
}
