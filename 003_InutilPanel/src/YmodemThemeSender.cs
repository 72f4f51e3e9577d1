/*
 * Uploads theme files to the panel with YMODEM-style framing carried in 64-byte chunks of raw
 * reports. A session opens with the ASCII command "ymodem" and waits for the panel's CRC request.
 * Each frame then carries its block number, that number's complement and a CRC-16, and is resent
 * on rejection until it is acknowledged.
 */
using System.Text;

namespace InutilPanel;

public sealed partial class YmodemThemeSender
{
    private const byte Soh = 0x01;
    private const byte Stx = 0x02;
    private const byte Eot = 0x04;
    private const byte Ack = 0x06;
    private const byte Nak = 0x15;
    private const byte CrcRequest = 0x43;
    private const byte Padding = 0x1A;
    private const int MaxFrameRetries = 10;
    private readonly SmartMonitorClient _client;
    private string _currentFileInfo = string.Empty;

    public YmodemThemeSender(SmartMonitorClient client)
    {
        _client = client;
    }

    /// <summary>
    /// Lays out the 128-byte header as the name bytes, one zero byte, then the decimal length:
    /// "a.bin" and 300 fill bytes 0–4, leave byte 5 zero and put "300" at bytes 6–8. A name plus
    /// digits longer than 127 bytes makes CopyTo throw.
    /// </summary>
    private static byte[] BuildHeader(string remoteName, int fileLength)
    {
        var header = new byte[128];
        var nameBytes = Encoding.ASCII.GetBytes(remoteName);
        var lengthBytes = Encoding.ASCII.GetBytes(fileLength.ToString());
        nameBytes.CopyTo(header);
        lengthBytes.CopyTo(header, nameBytes.Length + 1);
        return header;
    }
    private void SendCommand(string command)
    {
        // A command longer than 64 ASCII bytes makes GetBytes throw; a shorter one is zero-filled
        // to a full chunk.
        Span<byte> reportPayload = stackalloc byte[64];
        Encoding.ASCII.GetBytes(command, reportPayload);
        SendPayload(reportPayload);
    }

    private void StartYmodemSession()
    {
        var deadline = DateTime.UtcNow.AddSeconds(30);
        SendCommand("ymodem");
        while (DateTime.UtcNow < deadline)
        {
            var bytes = _client.Read(250);
            if (bytes.Length == 0)
            {
                continue;
            }

            // 'C' is checked before NAK, so a read holding both counts as ready; empty reads just
            // loop until the 30-second deadline.
            if (bytes.Contains(CrcRequest))
            {
                return;
            }

            if (bytes.Contains(Nak))
            {
                throw new IOException("El panel rechazo arranque YMODEM.");
            }
        }

        throw new TimeoutException("Timeout esperando respuesta del panel durante arranque YMODEM.");
    }

    private void WaitForHeaderAccepted()
    {
        WaitForAny("cabecera YMODEM", Ack);
    }

    private void SendFrameWithRetry(string stage, byte marker, int blockNumber, ReadOnlySpan<byte> data, params byte[] expected)
    {
        IOException? lastFailure = null;
        // Each attempt resends the whole frame. Only IOException is retried, after a 50 ms pause,
        // and on the tenth attempt the filter lets it propagate unchanged.
        for (var attempt = 1; attempt <= MaxFrameRetries; attempt++)
        {
            SendFrame(marker, blockNumber, data);
            try
            {
                WaitForAny(stage, expected);
                return;
            }
            catch (IOException ex) when (attempt < MaxFrameRetries)
            {
                lastFailure = ex;
                Thread.Sleep(50);
            }
        }

        throw lastFailure ?? new IOException($"El panel rechazo {stage}.");
    }

    private void SendFrame(byte marker, int blockNumber, ReadOnlySpan<byte> data)
    {
        var dataLength = marker switch
        {
            Soh => 128,
            Stx => 1024,
            _ => throw new ArgumentOutOfRangeException(nameof(marker))
        };
        if (data.Length != dataLength)
        {
            throw new ArgumentException($"El bloque debe medir {dataLength} bytes.", nameof(data));
        }

        var frame = new byte[3 + dataLength + 2];
        frame[0] = marker;
        // Only the low byte of the block number is sent, with its complement as a check: block 1
        // gives 01 FE and block 256 gives 00 FF.
        frame[1] = (byte)blockNumber;
        frame[2] = (byte)~blockNumber;
        data.CopyTo(frame.AsSpan(3));
        var crc = Crc16Xmodem(data);
        // The CRC goes high byte first.
        frame[^2] = (byte)(crc >> 8);
        frame[^1] = (byte)(crc & 0xff);

        // A 133-byte SOH frame goes out as 64+64+5 bytes and a 1029-byte STX frame as 17 chunks;
        // the unused bytes of the last chunk stay zero.
        for (var offset = 0; offset < frame.Length; offset += 64)
        {
            var payload = new byte[64];
            var chunkLength = Math.Min(64, frame.Length - offset);
            frame.AsSpan(offset, chunkLength).CopyTo(payload);
            SendPayload(payload);
        }
    }

    private void SendPayload(ReadOnlySpan<byte> payload)
    {
        // Index 0 of the 65-byte report stays zero and the payload starts at index 1; any bytes
        // past 64 are dropped.
        Span<byte> report = stackalloc byte[65];
        var copyLength = Math.Min(payload.Length, 64);
        payload[..copyLength].CopyTo(report[1..]);

        _client.WriteRawReport(report);
    }

    private void DrainInput(TimeSpan duration)
    {
        var deadline = DateTime.UtcNow.Add(duration);
        while (DateTime.UtcNow < deadline)
        {
            // Results are discarded; each call waits up to 50 ms.
            _client.Read(50);
        }
    }

    /// <summary>
    /// Starts at 0 with polynomial 0x1021 and takes bits most significant first; the ASCII string
    /// "123456789" yields 0x31C3.
    /// </summary>
    private static ushort Crc16Xmodem(ReadOnlySpan<byte> data)
    {
        ushort crc = 0;
        foreach (var b in data)
        {
            crc ^= (ushort)(b << 8);
            for (var i = 0; i < 8; i++)
            {
                crc = (crc & 0x8000) != 0
                    ? (ushort)((crc << 1) ^ 0x1021)
                    : (ushort)(crc << 1);
            }
        }

        return crc;
    }

    /// <summary>
    /// {0x06, 0x43} renders as "06-43".
    /// </summary>
    private static string ToHex(ReadOnlySpan<byte> bytes) =>
        bytes.Length == 0 ? "<vacio>" : BitConverter.ToString(bytes.ToArray());
}
