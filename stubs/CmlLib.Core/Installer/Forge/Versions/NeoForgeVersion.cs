// Stand-in for the CmlLib.Core package (not served by any registry here).
namespace CmlLib.Core.Installer.Forge.Versions
{
    public class NeoForgeVersion
    {
        public NeoForgeVersion(string version)
        {
            Version = version;
        }

        internal string Version { get; }

        /// <summary>The installer jar of this version on the NeoForged maven.</summary>
        public string NeoForgeUrl => $"https://maven.neoforged.net/releases/net/neoforged/neoforge/{Version}/neoforge-{Version}-installer.jar";
    }
}
