/*
 * Builds and keeps the list of installed Epic Games Launcher titles. The static constructor loads
 * a JSON cache from local app data, and starts a background rescan when the cache is missing or
 * cannot be read. RefreshAsync rescans the launcher's .item manifests, replaces the shared _games
 * list and rewrites the cache. For each manifest the scan finds an executable, either from
 * LaunchExecutable or by filename rules. It then extracts the exe's icon through Win32 calls into
 * a PNG cache keyed by AppName or DisplayName, and reuses that PNG while it is newer than the exe.
 * JuegoEncontrado fires once for each game as the scan accepts it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Text.Json;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using Microsoft.Win32;
using LandaBex.Models;

namespace LandaBex.Helpers
{
    public static class EpicGamesService
    {
        /// <summary>
        /// Root folder for both the manifest cache file and the icon cache subfolders.
        /// </summary>
        private static readonly string CacheDir = Path.Combine(
    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
    "Inutil_Launcher"
);

        /// <summary>
        /// Used only when reading the cache; case-insensitive matching lets both PascalCase names
        /// and the camelCase names written by GuardarEnCache bind.
        /// </summary>
        private static readonly JsonSerializerOptions CacheJsonOptions = new()
        {
            WriteIndented = true,
            PropertyNameCaseInsensitive = true,
            DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull
        };

        /// <summary>
        /// One PNG per game lives here, named by Safe applied to the game's key.
        /// </summary>
        private static readonly string IconCacheDirEpic =
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                     "Inutil_Launcher", "icons", "epicgames");

        #region P/Invoke
        // Fallback basico
        [DllImport("Shell32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr ExtractIcon(IntPtr hInst, string lpszExeFileName, int nIconIndex);

        /// <summary>
        /// Frees the native HICON returned by PrivateExtractIcons once it has been cloned into a
        /// managed Icon.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern bool DestroyIcon(IntPtr handle);

        // Extraccion con tamaño (PrivateExtractIconsW)
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int PrivateExtractIcons(
            string lpszFile,
            int nIconIndex,
            int cxIcon,
            int cyIcon,
            out IntPtr phicon,
            out int piconid,
            int nIcons,
            int flags
        );
        #endregion


        /// <summary>
        /// The shown code assigns a whole new list here and never adds to a list after assigning
        /// it, so a caller holding Games keeps the list it was given.
        /// </summary>
        private static List<LandaBex.Models.EpicGame> _games = new();

        public static IReadOnlyList<LandaBex.Models.EpicGame> Games => _games;

        /// <summary>
        /// Raised from a thread-pool thread inside ObtenerJuegosEpicAsync, once per accepted
        /// manifest and before the full list is assigned, so UI handlers need to marshal to their
        /// own thread.
        /// </summary>
        public static event Action<EpicGame>? JuegoEncontrado;

        /// <summary>
        /// Static field initializers, including CachePath declared below, run before this body, so
        /// the cache path is ready when CargarDesdeCache reads it.
        /// </summary>
        static EpicGamesService()
        {
            Directory.CreateDirectory(CacheDir);
            // This may start a background RefreshAsync without awaiting it, so Games can be empty
            // on first use and fill in later.
            CargarDesdeCache();
        }

        public static async Task RefreshAsync()
        {
            // The new list is assigned only after the whole scan finishes, and only then is it
            // saved.
            _games = await ObtenerJuegosEpicAsync();
            GuardarEnCache();
        }

        private static readonly string CachePath =
     Path.Combine(CacheDir, "epic_cache.json");

        private static void CargarDesdeCache()
        {
            try
            {
                if (!File.Exists(CachePath))
                {
                    Debug.WriteLine("[EpicGamesService] No existe cache, creando uno nuevo...");
                    // Fire-and-forget: the scan runs in the background and its exceptions are not
                    // observed here.
                    _ = RefreshAsync();
                    return;
                }

                // The format is chosen by whether the raw text contains "DisplayName" in any case.
                // If it does, a list of EpicGame is read directly; otherwise JuegoBase records are
                // read and mapped.
                var json = File.ReadAllText(CachePath);

                // 🔍 Detectar si el cache tiene el formato viejo
                if (json.Contains("\"DisplayName\"", StringComparison.OrdinalIgnoreCase))
                {
                    // ✅ Formato nuevo: seguimos como estaba
                    _games = JsonSerializer.Deserialize<List<LandaBex.Models.EpicGame>>(json, CacheJsonOptions)
                             ?? new List<LandaBex.Models.EpicGame>();
                }
                else
                {
                    // ♻️ Formato viejo → mapear manual a EpicGame
                    var viejos = JsonSerializer.Deserialize<List<Models.JuegoBase>>(json, CacheJsonOptions) ?? new();
                    // Older records are mapped back onto EpicGame keeping only the file name of
                    // the stored executable path; ExePath is not set here.
                    _games = viejos.Select(j => new LandaBex.Models.EpicGame
                    {
                        DisplayName = j.Nombre,
                        LaunchExecutable = Path.GetFileName(j.Ejecutable),
                        InstallLocation = j.CarpetaInstalacion,
                        IconPath = j.IconPath,
                        AppName = j.IdPlataforma,
                        AppVersion = j.Version,
                        CatalogNamespace = j.ExtraInfo // si lo guardaste ahi
                    }).ToList();
                }

                Debug.WriteLine($"[EpicGamesService] Cargados {_games.Count} juegos desde cache ✅");
            }
            catch (NotSupportedException nse)
            {
                // fallback por si estaba serializado con un Json.NET previo (Nombre/Ejecutable)
                Debug.WriteLine("[EpicGamesService] Cache incompatible: " + nse.Message + ". Regenerando...");
                // A failed delete is ignored, because the rescan below rewrites the file anyway.
                try { File.Delete(CachePath); } catch { }
                _games = new List<LandaBex.Models.EpicGame>();
                _ = RefreshAsync();
            }
            catch (Exception ex)
            {
                Debug.WriteLine("❌ Error cargando cache Epic: " + ex.Message);
                // Any other failure leaves an empty list and starts the same background rescan.
                _games = new List<LandaBex.Models.EpicGame>();
                _ = RefreshAsync();
            }
        }

        private static void GuardarEnCache()
        {
            try
            {
                var dir = Path.GetDirectoryName(CachePath)!;
                Directory.CreateDirectory(dir);

                // 🔄 Convertimos a JuegoBase igual que Steam mapea sus campos
                var juegosCompatibles = _games.Select(g => g.ToJuegoBase()).ToList();

                // These options are local to saving: camelCase names are written, and the
                // case-insensitive CacheJsonOptions still match them on load.
                var options = new JsonSerializerOptions
                {
                    WriteIndented = true,
                    PropertyNamingPolicy = JsonNamingPolicy.CamelCase // ✅ así queda igual que el de Steam
                };

                // ⚡️ Guardar como JSON con formato {id, nombre, ejecutable, version, carpetaInstalacion, iconPath, idPlataforma}
                var json = JsonSerializer.Serialize(juegosCompatibles, options);
                // Errors here are only logged and never reach the caller of RefreshAsync.
                File.WriteAllText(CachePath, json);

                Debug.WriteLine($"[EpicGamesService] Cache guardado correctamente ✅ ({juegosCompatibles.Count} juegos)");
            }
            catch (Exception ex)
            {
                Debug.WriteLine("⚠️ Error guardando cache Epic: " + ex.Message);
            }
        }

        public static async Task<List<LandaBex.Models.EpicGame>> ObtenerJuegosEpicAsync()
        {
            var juegos = new List<LandaBex.Models.EpicGame>();

            // The directory walk, file reads and icon extraction run on a thread-pool thread; the
            // list is filled there and returned after the await.
            await Task.Run(() =>
            {
                var manifestsPath = ResolverRutaManifests();
                // A missing manifests folder yields an empty list, not an error.
                if (string.IsNullOrEmpty(manifestsPath) || !Directory.Exists(manifestsPath))
                    return;

                foreach (var file in Directory.GetFiles(manifestsPath, "*.item", SearchOption.TopDirectoryOnly))
                {
                    try
                    {
                        var raw = File.ReadAllText(file);
                        // Each .item file is a JSON manifest deserialized straight into EpicGame.
                        var manifest = JsonSerializer.Deserialize<EpicGame>(raw, new JsonSerializerOptions
                        {
                            PropertyNameCaseInsensitive = true // para leer JSON en minúsculas
                        });

                        // Entries without a display name are skipped and JuegoEncontrado is not
                        // raised for them.
                        if (manifest == null || string.IsNullOrWhiteSpace(manifest.DisplayName))
                            continue;

                        // 🎯 Buscar ejecutable
                        manifest.ExePath = BuscarExeJuego(manifest);
                        // 🖼️ Extraer icono (igual que Steam, pero con caché)
                        if (!string.IsNullOrEmpty(manifest.ExePath) && File.Exists(manifest.ExePath))
                        {
                            try
                            {
                                // Example: with AppName empty and DisplayName "Alan Wake", the key
                                // is "Alan Wake", stored as "alan wake.png" after Safe.
                                var cacheKey = !string.IsNullOrWhiteSpace(manifest.AppName)
                                    ? manifest.AppName
                                    : manifest.DisplayName; // fallback

                                var icono = LoadEpicIconFromCacheOrExtract(manifest.ExePath, cacheKey, 128);
                                // The Image stays on the game object and is not disposed here.
                                manifest.Icono = icono;

                                // Guardar/actualizar ruta persistente si tenemos icono (igual que Steam vs. rutas)
                                if (icono != null)
                                {
                                    // IconPath is set only when an icon was loaded or extracted;
                                    // otherwise it keeps whatever value the manifest carried.
                                    manifest.IconPath = GetEpicIconCachePath(cacheKey); // ✅ propiedad persistente
                                }
                            }
                            catch (Exception iconEx)
                            {
                                Debug.WriteLine($"⚠️ Error icono {manifest.DisplayName}: {iconEx.Message}");
                            }
                        }

                        juegos.Add(manifest);
                        JuegoEncontrado?.Invoke(manifest);
                    }
                    catch (Exception ex)
                    {
                        // One bad manifest is logged and skipped, and the loop continues with the
                        // rest.
                        Debug.WriteLine($"[EpicGamesService] Error leyendo {file}: {ex.Message}");
                    }
                }
            });

            return juegos;
        }

        /// <summary>
        /// Returns the first registry AppDataPath whose Data\Manifests folder exists, trying
        /// machine then user hives in the 64-bit view before the 32-bit one. Otherwise it returns
        /// the ProgramData default path, which may not exist and is checked by the caller.
        /// </summary>
        private static string? ResolverRutaManifests()
        {
            // 1) Intentar registro (64 y 32)
            var rutasADetectar = new[]
            {
        (RegistryHive.LocalMachine, RegistryView.Registry64, @"SOFTWARE\\Epic Games\\EpicGamesLauncher"),
        (RegistryHive.LocalMachine, RegistryView.Registry32, @"SOFTWARE\\Epic Games\\EpicGamesLauncher"),
        (RegistryHive.CurrentUser,  RegistryView.Registry64, @"SOFTWARE\\Epic Games\\EpicGamesLauncher"),
        (RegistryHive.CurrentUser,  RegistryView.Registry32, @"SOFTWARE\\Epic Games\\EpicGamesLauncher")
    };

            foreach (var (hive, view, keyPath) in rutasADetectar)
            {
                try
                {
                    using var baseKey = RegistryKey.OpenBaseKey(hive, view);
                    using var key = baseKey.OpenSubKey(keyPath);
                    if (key == null) continue;

                    var appDataPath = key.GetValue("AppDataPath") as string;
                    if (!string.IsNullOrEmpty(appDataPath))
                    {
                        var candidato = Path.Combine(appDataPath, "Data", "Manifests");
                        if (Directory.Exists(candidato)) return candidato;
                    }
                }
                catch { /* ignorar, seguimos con fallback */ }
            }

            // 2) Fallback a AppData (C:\ProgramData\Epic\EpicGamesLauncher\Data\Manifests)
            var commonAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            return Path.Combine(commonAppData, "Epic", "EpicGamesLauncher", "Data", "Manifests");
        }

        // util igual que el helper de Steam
        private static string Safe(string s)
        {
            // Example: "Fortnite:Battle" becomes "fortnitebattle". An input made only of invalid
            // characters yields an empty name, which gives the file ".png".
            var invalid = System.IO.Path.GetInvalidFileNameChars();
            return new string(s.ToLowerInvariant().Where(c => !invalid.Contains(c)).ToArray());
        }

        // ruta persistente para icono de Epic (evita /tmp)
        private static string GetEpicIconCachePath(string keyId)
        {
            // The folder is created on every call so callers can write to the returned path
            // directly.
            Directory.CreateDirectory(IconCacheDirEpic);
            return Path.Combine(IconCacheDirEpic, Safe(keyId) + ".png");
        }

        // ruta del icono en caché de un juego (la del escaneo, o lo extrae ahora de su exe); vacía si no hay icono
        public static string EnsureIconPath(EpicGame game)
        {
            // A stored path is reused only if its file still exists; otherwise the icon is
            // extracted again from ExePath when that file is present.
            if (!string.IsNullOrWhiteSpace(game.IconPath) && File.Exists(game.IconPath))
                return game.IconPath;
            if (string.IsNullOrEmpty(game.ExePath) || !File.Exists(game.ExePath))
                return string.Empty;

            var cacheKey = !string.IsNullOrWhiteSpace(game.AppName) ? game.AppName : game.DisplayName;
            // Only the path is needed, so the loaded image is disposed at once.
            using var icono = LoadEpicIconFromCacheOrExtract(game.ExePath, cacheKey, 128);
            if (icono != null)
                game.IconPath = GetEpicIconCachePath(cacheKey);
            // Returns whatever IconPath holds, or an empty string when it is null.
            return game.IconPath ?? string.Empty;
        }

        // carga/extrae y cachea (usa igual que Steam: AppName como id preferido)
        private static System.Drawing.Image? LoadEpicIconFromCacheOrExtract(string exePath, string keyId, int size = 128)
        {
            try
            {
                var iconPng = GetEpicIconCachePath(keyId);

                // si ya existe y es reciente respecto del exe, la reutilizamos
                if (File.Exists(iconPng))
                {
                    // Example: a PNG written after the exe's last write is read back. If the exe
                    // is updated later, the PNG becomes older and is extracted again.
                    var tIcon = File.GetLastWriteTimeUtc(iconPng);
                    var tExe = File.GetLastWriteTimeUtc(exePath);
                    if (tIcon >= tExe)
                    {
                        using var ms = new MemoryStream(System.IO.File.ReadAllBytes(iconPng)); // leer bytes y liberar handle del archivo
                        using var img = System.Drawing.Image.FromStream(ms);
                        return (System.Drawing.Image)img.Clone(); // desacoplado del stream
                    }
                }

                // extraer (tu nuevo método con tamaño)
                using var img2 = ExtraerIconoComoImageAltaCalidad(exePath, 0, size);
                if (img2 != null)
                {
                    // escribir atómico: guardar temporal y mover
                    var tmp = iconPng + ".tmp";
                    img2.Save(tmp, System.Drawing.Imaging.ImageFormat.Png);

                    // File.Move does not overwrite, so the old PNG is removed first.
                    if (File.Exists(iconPng))
                        File.Delete(iconPng);
                    File.Move(tmp, iconPng);

                    // devolver un clon por seguridad
                    return (System.Drawing.Image)img2.Clone();
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"[EpicGamesService] Cache icon error ({keyId}): {ex.Message}");
            }
            // Null covers both an exe with no icon and any I/O or GDI+ failure.
            return null;
        }

        public static string? BuscarExeJuego(EpicGame g)
        {
            try
            {
                // Returns null rather than throwing when the game, its install location or its
                // folder is missing.
                if (g == null || string.IsNullOrEmpty(g.InstallLocation))
                    return null;

                var carpeta = g.InstallLocation;
                if (!Directory.Exists(carpeta))
                    return null;

                // ✅ 1) Si Epic ya te dio un LaunchExecutable, usalo directamente
                if (!string.IsNullOrEmpty(g.LaunchExecutable))
                {
                    // Manifest paths may use forward slashes, so they are converted before being
                    // combined with the install folder.
                    var presumido = Path.Combine(carpeta, g.LaunchExecutable.Replace('/', Path.DirectorySeparatorChar));
                    if (File.Exists(presumido))
                        return presumido;
                }

                // 🔍 2) Fallback: heurística como la que ya tenías
                var exes = Directory.EnumerateFiles(carpeta, "*.exe", new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true, AttributesToSkip = 0 })
                    .Where(p => !EsExeDescartable(p, g.DisplayName))
                    .ToList();

                // The candidates come from a recursive search of the install folder that skips
                // unreadable subfolders and utility executables.
                if (exes.Count == 0)
                    return null;

                // Preferir exe que coincida con el nombre del juego
                string norm = NormalizarNombre(g.DisplayName);
                // Ranking puts first the executables whose normalized name contains the normalized
                // game name (true sorts above false), then larger files. Example: for "Rocket
                // League" the key is "rocketleague", so RocketLeague.exe beats a larger exe with
                // an unrelated name.
                var mejor = exes
                    .OrderByDescending(p => NormalizarNombre(Path.GetFileNameWithoutExtension(p)).Contains(norm))
                    .ThenByDescending(p => new FileInfo(p).Length) // mayor tamaño
                    .FirstOrDefault();

                return mejor;
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"❌ Error buscando exe de {g.DisplayName}: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Example: "UnrealCEFSubProcess" contains "cef" and is dropped, unless the normalized game
        /// name also contains that pattern; for a game named "Tool Kit", "toolkit" contains "tool",
        /// so such exes are kept. Names of two or fewer letters or digits, such as "a1", are
        /// dropped as well.
        /// </summary>
        private static bool EsExeDescartable(string exePath, string nombreJuego)
        {
            var nombre = Path.GetFileNameWithoutExtension(exePath).ToLowerInvariant();

            // descartar utilidades / setups comunes
            string[] patrones = { "launcher", "install", "setup", "unins", "updater", "patch", "tool", "editor", "server", "report", "crash", "anticheat", "eac", "battleye", "cef", "vcredist" };
            if (patrones.Any(k => nombre.Contains(k) && !NormalizarNombre(nombreJuego).Contains(k))) return true;

            // descartar nombres demasiado cortos o que claramente no refieren al juego
            if (NormalizarNombre(nombre).Length <= 2) return true;

            return false;
        }

        /// <summary>
        /// Lowercases the text and keeps only letters and digits, so "Rocket League®: Edition"
        /// becomes "rocketleagueedition".
        /// </summary>
        private static string NormalizarNombre(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) return string.Empty;
            return new string(s.ToLower().Where(char.IsLetterOrDigit).ToArray());
        }

        public static Icon? ExtraerIconoAltaCalidad(string rutaExe, int index = 0, int size = 256)
        {
            if (!File.Exists(rutaExe)) return null;

            // Asks for one icon at the given square size from the given index; a zero count or a
            // null handle means the file has no icon there.
            int count = PrivateExtractIcons(rutaExe, index, size, size, out IntPtr hIcon, out int id, 1, 0);
            if (count > 0 && hIcon != IntPtr.Zero)
            {
                // The clone owns its own copy of the icon, so the native handle can be destroyed
                // right after.
                var icon = (Icon)Icon.FromHandle(hIcon).Clone();
                DestroyIcon(hIcon);
                return icon;
            }
            return null;
        }

        // Variante útil para usar en WinUI3 sin codear el Icono luego:
        public static Image? ExtraerIconoComoImageAltaCalidad(string rutaExe, int index = 0, int size = 256)
        {
            var icon = ExtraerIconoAltaCalidad(rutaExe, index, size);
            if (icon == null) return null;

            // Both the Icon and the intermediate Bitmap are disposed; the caller owns only the
            // returned clone.
            using (icon)
            using (Bitmap bmp = icon.ToBitmap())
                return (Image)bmp.Clone();
        }
    }
}
