// Stand-in for the CmlLib.Core package (not served by any registry here): the layout of a game
// directory (versions, libraries, assets, runtime).
namespace CmlLib.Core
{
    public class MinecraftPath
    {
        public MinecraftPath()
            : this(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".minecraft"))
        {
        }

        public MinecraftPath(string basePath)
        {
            BasePath = Path.GetFullPath(basePath);
        }

        internal string BasePath { get; }

        internal string Versions => Path.Combine(BasePath, "versions");
        internal string Library => Path.Combine(BasePath, "libraries");
        internal string Assets => Path.Combine(BasePath, "assets");
        internal string Runtime => Path.Combine(BasePath, "runtime");

        internal string GetVersionJsonPath(string id) => Path.Combine(Versions, id, id + ".json");
        internal string GetVersionJarPath(string id) => Path.Combine(Versions, id, id + ".jar");
        internal string GetNativePath(string id) => Path.Combine(Versions, id, "natives");
    }
}
