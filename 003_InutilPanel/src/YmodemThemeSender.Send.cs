/*
 * Rest of YmodemThemeSender: the upload itself. A session sends the "ymodem" command, the header
 * block 0 with the name and length, the content in 1024-byte STX blocks padded with 0x1A, then EOT,
 * and, when asked to end the session, the empty block 0 that closes the YMODEM batch.
 */
namespace InutilPanel;

public sealed partial class YmodemThemeSender
{
    /// <summary>
    /// Progress goes from 0 to 100 by the share of content bytes acknowledged. A rejected block is
    /// resent by SendFrameWithRetry; a rejected header or a missing answer throws.
    /// </summary>
    public void Send(string remoteName, byte[] content, IProgress<int>? progress = null, bool endSession = true, CancellationToken cancellationToken = default)
    {
        _currentFileInfo = $"{remoteName} ({content.Length} bytes)";
        DrainInput(TimeSpan.FromMilliseconds(200));
        StartYmodemSession();
        SendFrame(Soh, 0, BuildHeader(remoteName, content.Length));
        WaitForHeaderAccepted();
        progress?.Report(0);

        var block = new byte[1024];
        var blockNumber = 1;
        for (var offset = 0; offset < content.Length; offset += block.Length, blockNumber++)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var length = Math.Min(block.Length, content.Length - offset);
            block.AsSpan().Fill(Padding);
            content.AsSpan(offset, length).CopyTo(block);
            SendFrameWithRetry($"bloque {blockNumber}", Stx, blockNumber, block, Ack);
            progress?.Report((int)((offset + length) * 100L / content.Length));
        }

        // A receiver may NAK the first EOT and ACK the second, as plain YMODEM does.
        SendPayload(new[] { Eot });
        if (WaitForAny("fin de fichero", Ack, Nak) == Nak)
        {
            SendPayload(new[] { Eot });
            WaitForAny("fin de fichero", Ack);
        }

        if (endSession)
        {
            SendFrameWithRetry("cierre YMODEM", Soh, 0, new byte[128], Ack);
        }

        progress?.Report(100);
    }

    /// <summary>
    /// Reads until a report holds one of the expected bytes, checked in the order given, and
    /// returns it. A NAK that is not expected throws IOException, which SendFrameWithRetry retries;
    /// 10 seconds without an answer throw TimeoutException.
    /// </summary>
    private byte WaitForAny(string stage, params byte[] expected)
    {
        var deadline = DateTime.UtcNow.AddSeconds(10);
        while (DateTime.UtcNow < deadline)
        {
            var bytes = _client.Read(250);
            if (bytes.Length == 0)
            {
                continue;
            }

            foreach (var value in expected)
            {
                if (bytes.Contains(value))
                {
                    return value;
                }
            }

            if (bytes.Contains(Nak))
            {
                throw new IOException($"El panel rechazo {stage} de {_currentFileInfo}: {ToHex(bytes)}.");
            }
        }

        throw new TimeoutException($"Timeout esperando respuesta del panel en {stage} de {_currentFileInfo}.");
    }
}
