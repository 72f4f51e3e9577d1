/*
 * Fetches a torrent's metadata from peers using a magnet link and writes the raw bytes to a file,
 * reusing one client engine that Dispose releases.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using MonoTorrent;
using MonoTorrent.Client;

public sealed class MagnetToTorrentConverter : IDisposable
{
    private readonly ClientEngine _engine;

    public MagnetToTorrentConverter()
    {
        _engine = new ClientEngine();
    }

    public async Task ConvertAsync(
        string magnetLink,
        string outputTorrentPath,
        TimeSpan? timeout = null,
        CancellationToken cancellationToken = default)
    {
        var magnet = MagnetLink.Parse(magnetLink);

        CancellationTokenSource? cts = null;
        // Without a timeout the caller's token is used directly; with one, a linked source cancels
        // on whichever comes first.
        if (timeout.HasValue)
        {
            cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            cts.CancelAfter(timeout.Value);
        }

        ReadOnlyMemory<byte> metadata;
        try
        {
            metadata = await _engine.DownloadMetadataAsync(magnet, cts?.Token ?? cancellationToken);
        }
        catch (OperationCanceledException)
        {
            throw new TimeoutException("No se pudieron obtener los metadatos del magnet dentro del tiempo límite");
        }

        Directory.CreateDirectory(Path.GetDirectoryName(outputTorrentPath)!);
        File.WriteAllBytes(outputTorrentPath, metadata.ToArray());
    }

    public void Dispose()
    {
        _engine.Dispose();
    }
}
