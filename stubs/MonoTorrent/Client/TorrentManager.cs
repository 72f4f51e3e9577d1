// Stand-in for the MonoTorrent package (not served by any registry here). A manager keeps its
// state; starting it fetches metadata from the engine (magnets), then hashes the files already in
// the save directory against the torrent's piece hashes. Complete data seeds; otherwise it stays
// Downloading with no peers, so nothing more arrives.
using System.Security.Cryptography;

namespace MonoTorrent.Client
{
    public sealed class TorrentManager
    {
        private readonly ClientEngine _engine;
        private readonly string _saveDirectory;
        private readonly TorrentSettings _settings;
        private CancellationTokenSource? _cts;
        private Task _trabajo = Task.CompletedTask;
        private int _piezasValidas;

        internal TorrentManager(ClientEngine engine, InfoHashes infoHashes, Torrent? torrent, string saveDirectory, TorrentSettings settings)
        {
            _engine = engine;
            InfoHashes = infoHashes;
            Torrent = torrent;
            _saveDirectory = saveDirectory;
            _settings = settings;
        }

        public InfoHashes InfoHashes { get; }

        /// <summary>Null until the metadata of a magnet link is known.</summary>
        public Torrent? Torrent { get; private set; }

        public TorrentState State { get; private set; } = TorrentState.Stopped;

        /// <summary>Percentage (0-100) of pieces whose data on disk matches the piece hash.</summary>
        public double PartialProgress
            => Torrent == null || Torrent.PieceCount == 0 ? 0 : _piezasValidas * 100.0 / Torrent.PieceCount;

        public ConnectionMonitor Monitor { get; } = new();

        public PeerCounts Peers { get; } = new();

        public Task StartAsync()
        {
            if (State != TorrentState.Stopped && State != TorrentState.Paused && State != TorrentState.Error)
                return Task.CompletedTask;

            _cts = new CancellationTokenSource();
            var token = _cts.Token;
            State = TorrentState.Starting;
            _trabajo = Task.Run(() => Ejecutar(token));
            return Task.CompletedTask;
        }

        public async Task StopAsync()
        {
            if (State == TorrentState.Stopped)
                return;
            State = TorrentState.Stopping;
            _cts?.Cancel();
            try { await _trabajo; } catch { }
            State = TorrentState.Stopped;
        }

        private async Task Ejecutar(CancellationToken token)
        {
            try
            {
                while (Torrent == null)
                {
                    State = TorrentState.Metadata;
                    Torrent = _engine.BuscarMetadatos(InfoHashes.V1!);
                    if (Torrent == null)
                        await Task.Delay(TimeSpan.FromSeconds(1), token);
                }

                State = TorrentState.Hashing;
                _piezasValidas = ComprobarPiezas(Torrent, token);
                State = _piezasValidas == Torrent.PieceCount ? TorrentState.Seeding : TorrentState.Downloading;
            }
            catch (OperationCanceledException)
            {
            }
            catch
            {
                // The exception is discarded here, unlike the library's manager, which also
                // records the failure in an Error property that this stub lacks.
                State = TorrentState.Error;
            }
        }

        private string RutaArchivo(Torrent torrent, Torrent.FileEntry file)
            => torrent.IsMultiFile && _settings.CreateContainingDirectory
                ? Path.Combine(_saveDirectory, torrent.Name, file.Path)
                : Path.Combine(_saveDirectory, file.Path);

        private int ComprobarPiezas(Torrent torrent, CancellationToken token)
        {
            int validas = 0;
            var buffer = new byte[torrent.PieceLength];
            for (int pieza = 0; pieza < torrent.PieceCount; pieza++)
            {
                token.ThrowIfCancellationRequested();
                long inicio = (long)pieza * torrent.PieceLength;
                int longitud = (int)Math.Min(torrent.PieceLength, torrent.Size - inicio);
                // Only v1 SHA-1 piece hashes are checked, unlike the library, which also verifies
                // the SHA-256 hashes of v2 torrents.
                if (LeerPieza(torrent, inicio, buffer, longitud)
                    && SHA1.HashData(buffer.AsSpan(0, longitud)).AsSpan().SequenceEqual(torrent.PieceHashes.AsSpan(pieza * 20, 20)))
                    validas++;
            }
            return validas;
        }

        private bool LeerPieza(Torrent torrent, long inicio, byte[] buffer, int longitud)
        {
            int leidos = 0;
            foreach (var file in torrent.Files)
            {
                if (leidos == longitud)
                    break;
                long posicion = inicio + leidos;
                if (file.Offset + file.Length <= posicion || file.Length == 0)
                    continue;

                string ruta = RutaArchivo(torrent, file);
                if (!File.Exists(ruta) || new FileInfo(ruta).Length != file.Length)
                    return false;

                using var stream = new FileStream(ruta, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                stream.Position = posicion - file.Offset;
                int aLeer = (int)Math.Min(longitud - leidos, file.Length - stream.Position);
                stream.ReadExactly(buffer, leidos, aLeer);
                leidos += aLeer;
            }
            return leidos == longitud;
        }
    }

    /// <summary>Transfer counters; with no peer network nothing is received.</summary>
    public sealed class ConnectionMonitor
    {
        public long DownloadRate { get; internal set; }
        public long DataBytesReceived { get; internal set; }
    }

    /// <summary>Connected seeds and leechers; with no peer network both stay at zero.</summary>
    public sealed class PeerCounts
    {
        public int Seeds { get; internal set; }
        public int Leechs { get; internal set; }
    }
}
