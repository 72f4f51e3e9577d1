// Stand-in for the CmlLib.Core package (not served by any registry here): what the game process
// is built with.
using CmlLib.Core.Auth;

namespace CmlLib.Core.ProcessBuilder
{
    public class MLaunchOption
    {
        public MSession? Session { get; set; }
        public string? JavaPath { get; set; }
        public int MaximumRamMb { get; set; }
        public bool FullScreen { get; set; }
        public string? ServerIp { get; set; }
        public int ServerPort { get; set; } = 25565;
    }
}
