// Stand-in for the MonoTorrent package (not served by any registry here).
namespace MonoTorrent.Client
{
    public enum TorrentState
    {
        Stopped,
        Paused,
        Starting,
        Downloading,
        Seeding,
        Hashing,
        HashingPaused,
        Stopping,
        Error,
        Metadata,
        FetchingHashes
    }
}
