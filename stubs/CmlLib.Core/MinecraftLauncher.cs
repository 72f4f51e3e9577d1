// Stand-in for the CmlLib.Core package (not served by any registry here). Minecraft is a host
// program that can't be had here, so nothing is downloaded: versions are read from the game
// directory, "install" checks that a version's files are all present, and launching builds the
// java Process (classpath, main class, game arguments) without starting it.
using System.Diagnostics;
using CmlLib.Core.Installers;
using CmlLib.Core.ProcessBuilder;
using CmlLib.Core.VersionMetadata;

namespace CmlLib.Core
{
    public class MinecraftLauncher
    {
        public MinecraftLauncher(MinecraftPath path)
        {
            MinecraftPath = path;
        }

        internal MinecraftPath MinecraftPath { get; }

        public Task<IReadOnlyList<LocalVersionMetadata>> GetAllVersionsAsync()
        {
            var list = new List<LocalVersionMetadata>();
            if (Directory.Exists(MinecraftPath.Versions))
            {
                foreach (var dir in Directory.GetDirectories(MinecraftPath.Versions))
                {
                    string id = Path.GetFileName(dir);
                    string json = MinecraftPath.GetVersionJsonPath(id);
                    if (!File.Exists(json))
                        continue;
                    string? type = null;
                    try
                    {
                        using var doc = System.Text.Json.JsonDocument.Parse(File.ReadAllText(json));
                        if (doc.RootElement.TryGetProperty("type", out var t))
                            type = t.GetString();
                    }
                    catch (System.Text.Json.JsonException) { }
                    list.Add(new LocalVersionMetadata(id, type));
                }
            }
            return Task.FromResult<IReadOnlyList<LocalVersionMetadata>>(list);
        }

        public Task<MinecraftVersion> GetVersionAsync(string versionName)
            => Task.FromResult(MinecraftVersion.Load(MinecraftPath, versionName));

        public Task InstallAsync(string versionName)
            => InstallAsync(versionName, null, null);

        /// <summary>
        /// Checks the version's jar and libraries one by one, reporting each as a task. Missing files
        /// can't be downloaded here, so they end in an exception naming the first of them.
        /// </summary>
        public async Task InstallAsync(string versionName, IProgress<InstallerProgressChangedEventArgs>? fileProgress, IProgress<ByteProgress>? byteProgress)
        {
            var version = await GetVersionAsync(versionName);
            var files = new List<string> { MinecraftPath.GetVersionJarPath(version.JarId) };
            files.AddRange(version.LibraryPaths);

            var missing = new List<string>();
            long bytes = 0;
            for (int i = 0; i < files.Count; i++)
            {
                if (File.Exists(files[i]))
                    bytes += new FileInfo(files[i]).Length;
                else
                    missing.Add(files[i]);
                fileProgress?.Report(new InstallerProgressChangedEventArgs(files.Count, i + 1, Path.GetFileName(files[i])));
                byteProgress?.Report(new ByteProgress(bytes, bytes));
            }

            if (missing.Count > 0)
                throw new FileNotFoundException(
                    $"Faltan {missing.Count} archivos de la versión {versionName} y esta sustitución de CmlLib no descarga nada.", missing[0]);
        }

        /// <summary>
        /// The java of the version's runtime component under the game directory, else JAVA_HOME,
        /// else the first java on PATH; null when none exists.
        /// </summary>
        public string? GetJavaPath(MinecraftVersion version)
        {
            string exe = OperatingSystem.IsWindows() ? "java.exe" : "java";
            if (!string.IsNullOrEmpty(version.JavaComponent))
            {
                string runtime = Path.Combine(MinecraftPath.Runtime, version.JavaComponent);
                if (Directory.Exists(runtime))
                {
                    var found = Directory.EnumerateFiles(runtime, exe, SearchOption.AllDirectories)
                        .FirstOrDefault(f => Path.GetFileName(Path.GetDirectoryName(f)) == "bin");
                    if (found != null)
                        return found;
                }
            }

            string? javaHome = Environment.GetEnvironmentVariable("JAVA_HOME");
            if (!string.IsNullOrEmpty(javaHome) && File.Exists(Path.Combine(javaHome, "bin", exe)))
                return Path.Combine(javaHome, "bin", exe);

            foreach (var dir in (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries))
            {
                string candidate = Path.Combine(dir, exe);
                if (File.Exists(candidate))
                    return candidate;
            }
            return null;
        }

        public Task<Process> CreateProcessAsync(string versionName, MLaunchOption option)
            => BuildProcessAsync(versionName, option);

        public async Task<Process> BuildProcessAsync(string versionName, MLaunchOption option)
        {
            var version = await GetVersionAsync(versionName);
            string java = !string.IsNullOrWhiteSpace(option.JavaPath) ? option.JavaPath : GetJavaPath(version)
                ?? throw new InvalidOperationException($"No se encontró Java para {versionName}.");
            if (string.IsNullOrEmpty(version.MainClass))
                throw new InvalidDataException($"La versión {versionName} no indica mainClass.");

            string natives = MinecraftPath.GetNativePath(versionName);
            var classpath = new List<string>(version.LibraryPaths) { MinecraftPath.GetVersionJarPath(version.JarId) };
            var session = option.Session ?? Auth.MSession.CreateOfflineSession("Player");
            var values = new Dictionary<string, string>
            {
                ["auth_player_name"] = session.Username ?? "Player",
                ["auth_uuid"] = session.UUID ?? "",
                ["auth_access_token"] = session.AccessToken ?? "",
                ["user_type"] = "legacy",
                ["version_name"] = versionName,
                ["version_type"] = version.Type ?? "release",
                ["game_directory"] = MinecraftPath.BasePath,
                ["assets_root"] = MinecraftPath.Assets,
                ["game_assets"] = MinecraftPath.Assets,
                ["assets_index_name"] = version.AssetIndex ?? "",
                ["library_directory"] = MinecraftPath.Library,
                ["natives_directory"] = natives,
                ["classpath_separator"] = Path.PathSeparator.ToString(),
                ["classpath"] = string.Join(Path.PathSeparator, classpath),
                ["launcher_name"] = "minecraft-launcher",
                ["launcher_version"] = "2",
                ["user_properties"] = "{}"
            };

            var start = new ProcessStartInfo { FileName = java, WorkingDirectory = MinecraftPath.BasePath };
            if (option.MaximumRamMb > 0)
                start.ArgumentList.Add($"-Xmx{option.MaximumRamMb}M");
            var jvm = version.JvmArguments.Count > 0
                ? version.JvmArguments
                : new List<string> { "-Djava.library.path=${natives_directory}", "-cp", "${classpath}" };
            foreach (var a in jvm)
                start.ArgumentList.Add(Sustituir(a, values));
            start.ArgumentList.Add(version.MainClass);
            foreach (var a in version.GameArguments)
                start.ArgumentList.Add(Sustituir(a, values));
            if (option.FullScreen)
                start.ArgumentList.Add("--fullscreen");
            if (!string.IsNullOrWhiteSpace(option.ServerIp))
            {
                start.ArgumentList.Add("--server");
                start.ArgumentList.Add(option.ServerIp);
                start.ArgumentList.Add("--port");
                start.ArgumentList.Add(option.ServerPort.ToString());
            }

            return new Process { StartInfo = start };
        }

        private static string Sustituir(string argument, Dictionary<string, string> values)
        {
            foreach (var kv in values)
                argument = argument.Replace("${" + kv.Key + "}", kv.Value);
            return argument;
        }
    }
}
