// Stand-in for the CmlLib.Core package (not served by any registry here): a version file read from
// versions/<id>/<id>.json, merged with the version it inherits from.
using System.Text.Json;

namespace CmlLib.Core.VersionMetadata
{
    public class MinecraftVersion
    {
        private MinecraftVersion() { }

        internal string Id { get; private set; } = "";
        internal string? Type { get; private set; }
        internal string? MainClass { get; private set; }
        internal string JarId { get; private set; } = "";
        internal string? AssetIndex { get; private set; }
        internal string? JavaComponent { get; private set; }
        internal List<string> LibraryPaths { get; } = new();
        internal List<string> GameArguments { get; } = new();
        internal List<string> JvmArguments { get; } = new();

        internal static MinecraftVersion Load(MinecraftPath path, string id, int depth = 0)
        {
            string file = path.GetVersionJsonPath(id);
            if (!File.Exists(file))
                throw new KeyNotFoundException($"Versión no encontrada en {path.Versions}: {id}");
            if (depth > 10)
                throw new InvalidDataException($"Cadena inheritsFrom demasiado larga en {id}.");

            using var doc = JsonDocument.Parse(File.ReadAllText(file));
            var root = doc.RootElement;

            var parent = root.TryGetProperty("inheritsFrom", out var inh) && inh.GetString() is { Length: > 0 } parentId
                ? Load(path, parentId, depth + 1)
                : null;

            var v = new MinecraftVersion
            {
                Id = id,
                Type = Str(root, "type") ?? parent?.Type,
                MainClass = Str(root, "mainClass") ?? parent?.MainClass,
                JarId = Str(root, "jar") ?? (File.Exists(path.GetVersionJarPath(id)) || parent == null ? id : parent.JarId),
                AssetIndex = (root.TryGetProperty("assetIndex", out var ai) ? Str(ai, "id") : Str(root, "assets")) ?? parent?.AssetIndex,
                JavaComponent = (root.TryGetProperty("javaVersion", out var jv) ? Str(jv, "component") : null) ?? parent?.JavaComponent
            };

            if (root.TryGetProperty("libraries", out var libs))
                foreach (var lib in libs.EnumerateArray())
                    if (Permitida(lib) && RutaLibreria(lib) is { } rel)
                        v.LibraryPaths.Add(Path.Combine(path.Library, rel));
            if (parent != null)
                v.LibraryPaths.AddRange(parent.LibraryPaths.Where(p => !v.LibraryPaths.Contains(p)));

            if (root.TryGetProperty("arguments", out var args))
            {
                AddArgs(args, "game", v.GameArguments);
                AddArgs(args, "jvm", v.JvmArguments);
            }
            else if (Str(root, "minecraftArguments") is { } legacy)
            {
                v.GameArguments.AddRange(legacy.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            }
            if (parent != null)
            {
                v.GameArguments.InsertRange(0, parent.GameArguments);
                v.JvmArguments.InsertRange(0, parent.JvmArguments);
            }
            return v;
        }

        private static string? Str(JsonElement e, string name)
            => e.TryGetProperty(name, out var p) && p.ValueKind == JsonValueKind.String ? p.GetString() : null;

        // Only plain string arguments are taken; those guarded by rules (features, other systems)
        // are left out.
        private static void AddArgs(JsonElement args, string name, List<string> into)
        {
            if (!args.TryGetProperty(name, out var list))
                return;
            foreach (var a in list.EnumerateArray())
                if (a.ValueKind == JsonValueKind.String)
                    into.Add(a.GetString()!);
        }

        private static bool Permitida(JsonElement lib)
        {
            if (!lib.TryGetProperty("rules", out var rules))
                return true;
            bool permitida = false;
            // Only the os name is matched. In the version file format, a rule's os version, arch
            // or features conditions also limit whether it applies, but here those conditions
            // leave the rule applying.
            foreach (var rule in rules.EnumerateArray())
            {
                bool aplica = true;
                if (rule.TryGetProperty("os", out var os) && Str(os, "name") is { } osName)
                    aplica = osName == SistemaActual();
                if (aplica)
                    permitida = Str(rule, "action") == "allow";
            }
            return permitida;
        }

        internal static string SistemaActual()
            => OperatingSystem.IsWindows() ? "windows" : OperatingSystem.IsMacOS() ? "osx" : "linux";

        private static string? RutaLibreria(JsonElement lib)
        {
            // Only downloads.artifact or the name is read. The natives and classifiers entries,
            // which CmlLib uses to find native libraries, are not read, so native jars never reach
            // LibraryPaths.
            if (lib.TryGetProperty("downloads", out var dl) && dl.TryGetProperty("artifact", out var art) && Str(art, "path") is { } p)
                return p;
            if (Str(lib, "name") is not { } name)
                return null;

            // group:artifact:version[:classifier] -> group/as/dirs/artifact/version/artifact-version[-classifier].jar
            var parts = name.Split(':');
            if (parts.Length < 3)
                return null;
            string file = parts[1] + "-" + parts[2] + (parts.Length > 3 ? "-" + parts[3] : "") + ".jar";
            return Path.Combine(parts[0].Replace('.', '/'), parts[1], parts[2], file);
        }
    }
}
