// Stand-in for the MonoTorrent package (not served by any registry here): engine options set
// through a builder and frozen by ToSettings.
namespace MonoTorrent.Client
{
    /// <summary>
    /// These settings can be read only inside this assembly, unlike the library's EngineSettings
    /// and TorrentSettings, whose properties are public and read-only.
    /// </summary>
    public sealed class EngineSettings
    {
        internal bool AllowPortForwarding { get; init; }
        internal bool AutoSaveLoadFastResume { get; init; }
        internal bool AutoSaveLoadDhtCache { get; init; }
        internal bool AutoSaveLoadMagnetLinkMetadata { get; init; }
        internal string CacheDirectory { get; init; } = "";
    }

    public sealed class EngineSettingsBuilder
    {
        public bool AllowPortForwarding { get; set; }
        public bool AutoSaveLoadFastResume { get; set; }
        public bool AutoSaveLoadDhtCache { get; set; }
        public bool AutoSaveLoadMagnetLinkMetadata { get; set; }
        public string CacheDirectory { get; set; } = Path.Combine(Environment.CurrentDirectory, ".cache");

        public EngineSettings ToSettings() => new()
        {
            AllowPortForwarding = AllowPortForwarding,
            AutoSaveLoadFastResume = AutoSaveLoadFastResume,
            AutoSaveLoadDhtCache = AutoSaveLoadDhtCache,
            AutoSaveLoadMagnetLinkMetadata = AutoSaveLoadMagnetLinkMetadata,
            CacheDirectory = CacheDirectory
        };
    }

    public sealed class TorrentSettings
    {
        internal int MaximumConnections { get; init; } = 60;
        internal bool CreateContainingDirectory { get; init; } = true;
    }

    public sealed class TorrentSettingsBuilder
    {
        public int MaximumConnections { get; set; } = 60;
        public bool CreateContainingDirectory { get; set; } = true;

        public TorrentSettings ToSettings() => new()
        {
            MaximumConnections = MaximumConnections,
            CreateContainingDirectory = CreateContainingDirectory
        };
    }
}
