// Stand-in for the CmlLib.Core package (not served by any registry here).
using CmlLib.Core.Installers;

namespace CmlLib.Core.Installer.Forge
{
    public class ForgeInstallOptions
    {
        public string? JavaPath { get; set; }
        public bool SkipIfAlreadyInstalled { get; set; }
        public IProgress<InstallerProgressChangedEventArgs>? FileProgress { get; set; }
        public IProgress<ByteProgress>? ByteProgress { get; set; }
    }
}
