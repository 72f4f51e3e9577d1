// Stand-in for the MonoTorrent package (not served by any registry here). There is no peer
// network: the engine keeps its managers, checks data already on disk against the piece hashes,
// and serves torrent metadata only from what it holds (added .torrent files and the metadata
// cache in CacheDirectory).
namespace MonoTorrent.Client
{
    public sealed class ClientEngine : IDisposable
    {
        private readonly List<TorrentManager> _torrents = new();

        public ClientEngine() : this(new EngineSettingsBuilder().ToSettings()) { }

        public ClientEngine(EngineSettings settings)
        {
            Settings = settings;
        }

        internal EngineSettings Settings { get; }

        public IList<TorrentManager> Torrents
        {
            get { lock (_torrents) return _torrents.ToList().AsReadOnly(); }
        }

        public Task<TorrentManager> AddAsync(Torrent torrent, string saveDirectory, TorrentSettings settings)
        {
            GuardarMetadatos(torrent);
            return Task.FromResult(Add(new TorrentManager(this, torrent.InfoHashes, torrent, saveDirectory, settings)));
        }

        public Task<TorrentManager> AddAsync(MagnetLink magnetLink, string saveDirectory)
            => AddAsync(magnetLink, saveDirectory, new TorrentSettingsBuilder().ToSettings());

        public Task<TorrentManager> AddAsync(MagnetLink magnetLink, string saveDirectory, TorrentSettings settings)
            => Task.FromResult(Add(new TorrentManager(this, magnetLink.InfoHashes, null, saveDirectory, settings)));

        public async Task RemoveAsync(TorrentManager manager)
        {
            if (manager.State != TorrentState.Stopped)
                await manager.StopAsync();
            lock (_torrents)
                _torrents.Remove(manager);
        }

        /// <summary>
        /// Returns the .torrent bytes for the magnet's info hash. With no peers to ask, the metadata
        /// can only come from the engine itself; otherwise this waits until the token is cancelled.
        /// </summary>
        public async Task<ReadOnlyMemory<byte>> DownloadMetadataAsync(MagnetLink magnetLink, CancellationToken token)
        {
            while (true)
            {
                var torrent = BuscarMetadatos(magnetLink.InfoHashes.V1!);
                if (torrent != null)
                    return torrent.RawBytes;
                await Task.Delay(TimeSpan.FromSeconds(1), token);
            }
        }

        public void Dispose()
        {
            foreach (var manager in Torrents)
            {
                try { manager.StopAsync().Wait(); } catch { }
            }
            lock (_torrents)
                _torrents.Clear();
        }

        private TorrentManager Add(TorrentManager manager)
        {
            lock (_torrents)
            {
                if (_torrents.Any(m => m.InfoHashes.V1 == manager.InfoHashes.V1))
                    throw new InvalidOperationException("El torrent ya está registrado en el motor.");
                _torrents.Add(manager);
            }
            return manager;
        }

        internal Torrent? BuscarMetadatos(InfoHash hash)
        {
            var known = Torrents.FirstOrDefault(m => m.Torrent != null && m.InfoHashes.V1 == hash)?.Torrent;
            if (known != null)
                return known;

            string path = RutaMetadatos(hash);
            if (Settings.AutoSaveLoadMagnetLinkMetadata && File.Exists(path))
            {
                try { return Torrent.Load(File.ReadAllBytes(path)); } catch { }
            }
            return null;
        }

        private void GuardarMetadatos(Torrent torrent)
        {
            if (!Settings.AutoSaveLoadMagnetLinkMetadata || string.IsNullOrWhiteSpace(Settings.CacheDirectory))
                return;
            try
            {
                string path = RutaMetadatos(torrent.InfoHashes.V1!);
                Directory.CreateDirectory(Path.GetDirectoryName(path)!);
                File.WriteAllBytes(path, torrent.RawBytes);
            }
            catch { }
        }

        private string RutaMetadatos(InfoHash hash)
            => Path.Combine(Settings.CacheDirectory, "metadata", hash.ToHex() + ".torrent");
    }
}
