// Stand-in for the MonoTorrent package (not served by any registry here): a small bencode reader
// that keeps the raw byte span of every value, so the info dictionary can be hashed as stored.
using System.Text;

namespace MonoTorrent
{
    /// <summary>
    /// Decodes bencoded bytes recursively into a BValue tree. Each node records its Start and End
    /// byte offsets, so a value's exact encoded bytes can be sliced back out. Integers become long,
    /// strings become raw byte arrays, and lists and dictionaries hold nested values. Truncated
    /// input throws FormatException.
    /// </summary>
    internal sealed class BValue
    {
        public object Value = null!;   // long, byte[], List<BValue> or Dictionary<string, BValue>
        public int Start;
        public int End;

        public string AsString() => Encoding.UTF8.GetString((byte[])Value);
        public long AsLong() => (long)Value;
        public List<BValue> AsList() => (List<BValue>)Value;
        public Dictionary<string, BValue> AsDict() => (Dictionary<string, BValue>)Value;
    }

    internal static class BDecoder
    {
        public static BValue Decode(byte[] data)
        {
            int pos = 0;
            return Read(data, ref pos);
        }

        private static BValue Read(byte[] d, ref int pos)
        {
            if (pos >= d.Length)
                throw new FormatException("Datos bencode incompletos.");

            var v = new BValue { Start = pos };
            byte c = d[pos];
            if (c == (byte)'i')
            {
                int end = Array.IndexOf(d, (byte)'e', pos);
                if (end < 0) throw new FormatException("Entero bencode sin cierre.");
                v.Value = long.Parse(Encoding.ASCII.GetString(d, pos + 1, end - pos - 1));
                pos = end + 1;
            }
            else if (c == (byte)'l')
            {
                pos++;
                var list = new List<BValue>();
                while (pos < d.Length && d[pos] != (byte)'e')
                    list.Add(Read(d, ref pos));
                pos++;
                v.Value = list;
            }
            else if (c == (byte)'d')
            {
                pos++;
                var dict = new Dictionary<string, BValue>(StringComparer.Ordinal);
                while (pos < d.Length && d[pos] != (byte)'e')
                {
                    var key = Read(d, ref pos);
                    dict[key.AsString()] = Read(d, ref pos);
                }
                pos++;
                v.Value = dict;
            }
            else if (c >= (byte)'0' && c <= (byte)'9')
            {
                int colon = Array.IndexOf(d, (byte)':', pos);
                if (colon < 0) throw new FormatException("Cadena bencode sin longitud.");
                int len = int.Parse(Encoding.ASCII.GetString(d, pos, colon - pos));
                if (colon + 1 + len > d.Length) throw new FormatException("Cadena bencode truncada.");
                v.Value = d.AsSpan(colon + 1, len).ToArray();
                pos = colon + 1 + len;
            }
            else
            {
                throw new FormatException($"Byte bencode inesperado '{(char)c}' en {pos}.");
            }

            if (pos > d.Length)
                throw new FormatException("Datos bencode incompletos.");
            v.End = pos;
            return v;
        }
    }
}
