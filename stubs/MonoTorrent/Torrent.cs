// Stand-in for the MonoTorrent package (not served by any registry here): reads a bencoded
// .torrent file, its files and piece hashes, and computes the v1 info hash (SHA-1 of the info
// dictionary exactly as stored).
using System.Security.Cryptography;

namespace MonoTorrent
{
    public sealed class Torrent
    {
        internal sealed record FileEntry(string Path, long Length, long Offset);

        private Torrent() { }

        /// <summary>
        /// These members are internal here, unlike the library's Torrent, which makes Name,
        /// PieceLength and Files public.
        /// </summary>
        internal byte[] RawBytes { get; private set; } = Array.Empty<byte>();
        internal string Name { get; private set; } = "";
        internal int PieceLength { get; private set; }
        internal byte[] PieceHashes { get; private set; } = Array.Empty<byte>();
        internal bool IsMultiFile { get; private set; }
        internal IReadOnlyList<FileEntry> Files { get; private set; } = Array.Empty<FileEntry>();
        internal int PieceCount => PieceHashes.Length / 20;

        public InfoHashes InfoHashes { get; private set; } = null!;

        /// <summary>Total bytes of all files in the torrent.</summary>
        public long Size { get; private set; }

        public static async Task<Torrent> LoadAsync(string path)
            => Load(await File.ReadAllBytesAsync(path));

        internal static Torrent Load(byte[] data)
        {
            var root = BDecoder.Decode(data).AsDict();
            if (!root.TryGetValue("info", out var info))
                throw new FormatException("El torrent no tiene diccionario 'info'.");

            var t = new Torrent { RawBytes = data };
            var d = info.AsDict();
            t.InfoHashes = new InfoHashes(new InfoHash(SHA1.HashData(data.AsSpan(info.Start, info.End - info.Start))));
            t.Name = d.TryGetValue("name.utf-8", out var n8) ? n8.AsString() : d["name"].AsString();
            t.PieceLength = (int)d["piece length"].AsLong();
            t.PieceHashes = (byte[])d["pieces"].Value;

            var files = new List<FileEntry>();
            long offset = 0;
            // Only the v1 layout is read, so a v2-only torrent, which has neither 'files' nor
            // 'length', throws on the missing 'length' key, unlike the library, which loads such
            // torrents.
            if (d.TryGetValue("files", out var list))
            {
                t.IsMultiFile = true;
                foreach (var f in list.AsList())
                {
                    var fd = f.AsDict();
                    var parts = (fd.TryGetValue("path.utf-8", out var p8) ? p8 : fd["path"]).AsList().Select(p => p.AsString());
                    long len = fd["length"].AsLong();
                    files.Add(new FileEntry(System.IO.Path.Combine(parts.ToArray()), len, offset));
                    offset += len;
                }
            }
            else
            {
                long len = d["length"].AsLong();
                files.Add(new FileEntry(t.Name, len, 0));
                offset = len;
            }
            t.Files = files;
            t.Size = offset;
            return t;
        }
    }
}
