// Stand-in for the CmlLib.Core package (not served by any registry here).
namespace CmlLib.Core
{
    /// <summary>Bytes handled so far out of the total of an install step.</summary>
    public readonly struct ByteProgress
    {
        public ByteProgress(long totalBytes, long progressedBytes)
        {
            TotalBytes = totalBytes;
            ProgressedBytes = progressedBytes;
        }

        public long TotalBytes { get; }
        public long ProgressedBytes { get; }
    }
}
