/*
 * Finds the Steam games installed on this Windows machine. It reads the Steam folder from the
 * registry, the library list in libraryfolders.vdf and each .acf manifest, then picks each game's
 * main executable by scoring candidate .exe files and extracts its icon into a PNG cache. The game
 * list lives in the static _juegos field. It is filled from a JSON cache file when the type
 * initializes, and RecargarDesdeSteam replaces it by rescanning and rewriting that cache. Shared
 * name-normalization helpers drive the executable scoring, the "is installed" check and the "is
 * running" check. Separately, the class queries the Steam store search page and the Steam app list
 * web API to look up app ids by name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using LandaBex.helpers;
using LandaBex.Models;
using LandaBex.Models.Steam;
using LandaBex.Services.Api;
using Microsoft.Win32;

namespace Inutil_Launcher.helpers;

using System.Diagnostics;
using System.Text.RegularExpressions;

/// <summary>
/// All members are static, and the only mutable state is _juegos and _steamAppCache, so every
/// caller in the process sees the same lists.
/// </summary>
public static class SteamHelper
{
    /// <summary>
    /// JSON file that holds the last scanned game list. The cache loaders read it, and
    /// GuardarEnCache and ActualizarManualEnCache rewrite it.
    /// </summary>
    private static readonly string SteamCachePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Inutil_Launcher", "steam_cache.json");
    /// <summary>
    /// The loaders and RecargarDesdeSteam replace this reference with a new list rather than
    /// editing it, so a reader holding the old reference keeps a stable snapshot.
    /// </summary>
    private static List<SteamGame> _juegos = new();
    /// <summary>
    /// ExtractIcon hands back a native icon handle that must be released with DestroyIcon, which
    /// ExtraerIcono does after cloning it.
    /// </summary>
    [DllImport("Shell32.dll", CharSet = CharSet.Auto)]
    private static extern IntPtr ExtractIcon(IntPtr hInst, string lpszExeFileName, int nIconIndex);

    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    private static extern bool DestroyIcon(IntPtr handle);

    // Evento que se dispara cada vez que se encuentra un juego
    public static event Action<SteamGame> JuegoEncontrado;
    /// <summary>
    /// Each get returns whichever list _juegos points to at that moment.
    /// </summary>
    public static IReadOnlyList<SteamGame> Juegos => _juegos;

    // --- Paths ---
    private static readonly string IconCacheDir = Path.Combine(
    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
    "Inutil_Launcher", "icons", "steam");

    /// <summary>
    /// Used when reading and rewriting the cache. Case-insensitive matching lets these readers
    /// accept the camelCase property names that GuardarEnCache writes with its own options.
    /// </summary>
    private static readonly JsonSerializerOptions CacheJsonOptions = new()
    {
        WriteIndented = true,
        PropertyNameCaseInsensitive = true,
        DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull
    };

    static SteamHelper()
    {
        // The returned Task is not awaited, so when no cache exists, the rescan started by
        // CargarDesdeSteam keeps running after the static constructor has returned.
        CargarDesdeCache();
    }


    /// <summary>
    /// Actualiza el campo 'Manual' en el cache de Steam, marcando los juegos
    /// cuyo Dock está desactivado como 'manuales'.
    /// </summary>
    public static void ActualizarManualEnCache(Dictionary<string, bool> estadosDock)
    {
        // Rewrites the cache file and touches only the Manual flag; _juegos in memory is not
        // changed. Entries whose IdPlataforma is not a key in estadosDock keep their stored value.
        // For example, {"440": false} sets Manual = true on app 440. Any failure is only logged.
        try
        {
            if (!File.Exists(SteamCachePath)) return;

            string json = File.ReadAllText(SteamCachePath);
            var juegos = JsonSerializer.Deserialize<List<JuegoBase>>(json, CacheJsonOptions) ?? new List<JuegoBase>();

            foreach (var juego in juegos)
            {
                if (!estadosDock.TryGetValue(juego.IdPlataforma, out bool dockActivado))
                    continue;

                // Si el Dock está desactivado → marcar como manual
                juego.Manual = !dockActivado;
            }

            // Writing back with CacheJsonOptions produces indented JSON and leaves out properties
            // that are null.
            string updatedJson = JsonSerializer.Serialize(juegos, CacheJsonOptions);
            File.WriteAllText(SteamCachePath, updatedJson);
        }
        catch (Exception ex)
        {
            Debug.WriteLine($"[SteamHelper] Error actualizando 'manual': {ex.Message}");
        }
    }

    /// <summary>
    /// Rescans every library, then persists the result. GuardarEnCache runs only after a successful
    /// scan, so on failure the list is emptied and the cache file on disk is left as it was.
    /// </summary>
    public static async Task RecargarDesdeSteam()
    {
        try
        {
            _juegos = await ObtenerJuegosInstaladosAsync();
            GuardarEnCache();
        }
        catch (Exception ex)
        {
            Debug.WriteLine($"[SteamHelper] Error recargando Steam: {ex.Message}");
            _juegos = new();
        }
    }

    /// <summary>
    /// Builds a new list from the cache file without touching _juegos. A missing file, a JSON null
    /// or any read or parse error all give an empty list. Only the six mapped fields are filled;
    /// Icono, LibraryPath, InstallDir and BuildId are not set here.
    /// </summary>
    public static List<SteamGame> ObtenerJuegosDesdeCache()
    {
        try
        {
            if (!File.Exists(SteamCachePath)) return new List<SteamGame>();

            string json = File.ReadAllText(SteamCachePath);
            var juegos = JsonSerializer.Deserialize<List<JuegoBase>>(json, CacheJsonOptions);
            if (juegos == null) return new List<SteamGame>();

            // Convertimos cada JuegoBase → SteamGame para mantener compatibilidad
            return juegos.Select(j => new SteamGame
            {
                AppId = j.IdPlataforma,
                Name = j.Nombre,
                ExePath = j.Ejecutable,
                IconPath = j.IconPath,
                InstallFullPath = j.CarpetaInstalacion,
                LastUpdate = j.FechaInstalacion
            }).ToList();
        }
        catch
        {
            return new List<SteamGame>();
        }
    }

    /// <summary>
    /// Fills _juegos from the cache file. When the file is missing or cannot be read, it falls back
    /// to a full rescan through RecargarDesdeSteam, which also writes a new cache file.
    /// </summary>
    public static async Task CargarDesdeCache()
    {
        try
        {
            if (File.Exists(SteamCachePath))
            {
                string json = File.ReadAllText(SteamCachePath);
                // A file holding the JSON literal null deserializes to null, which becomes an
                // empty list, so the logged count is 0.
                var juegos = JsonSerializer.Deserialize<List<JuegoBase>>(json, CacheJsonOptions) ?? new List<JuegoBase>();

                // Convertimos a SteamGame
                _juegos = juegos.Select(j => new SteamGame
                {
                    AppId = j.IdPlataforma,
                    Name = j.Nombre,
                    ExePath = j.Ejecutable,
                    IconPath = j.IconPath,
                    InstallFullPath = j.CarpetaInstalacion,
                    LastUpdate = j.FechaInstalacion
                }).ToList();

                Debug.WriteLine($"[SteamHelper] Cargados {_juegos.Count} juegos desde cache ✅");
            }
            else
            {
                Debug.WriteLine("[SteamHelper] No existe cache, creando uno nuevo...");
                await RecargarDesdeSteam();
            }
        }
        catch (Exception ex)
        {
            Debug.WriteLine($"❌ Error cargando cache Steam: {ex.Message}");
            // The list is cleared before the rescan, so readers see no games until
            // RecargarDesdeSteam assigns its result.
            _juegos = new List<SteamGame>();
            await RecargarDesdeSteam();
        }
    }
    /// <summary>
    /// Writes _juegos through ToJuegoBase as camelCase, indented JSON, creating the app data folder
    /// first. Errors are only logged.
    /// </summary>
    private static void GuardarEnCache()
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SteamCachePath)!);

            var juegos = _juegos.Select(j => j.ToJuegoBase()).ToList();
            string json = JsonSerializer.Serialize(juegos, new JsonSerializerOptions { WriteIndented = true, PropertyNamingPolicy = JsonNamingPolicy.CamelCase });
            File.WriteAllText(SteamCachePath, json);

            Debug.WriteLine($"[SteamHelper] Cache guardada ({juegos.Count} juegos).");
        }
        catch (Exception ex)
        {
            Debug.WriteLine($"⚠️ Error guardando cache Steam: {ex.Message}");
        }
    }
    /// <summary>
    /// Lowercases the text and strips characters that are invalid in file names, so the result can
    /// name an icon cache file. For example, "Half:Life" becomes "halflife".
    /// </summary>
    private static string Safe(string s)
    {
        var invalid = Path.GetInvalidFileNameChars();
        return new string(s.ToLowerInvariant().Where(c => !invalid.Contains(c)).ToArray());
    }
    // Carga desde cache o extrae y guarda en cache si falta
    private static Image LoadIconFromCacheOrExtract(string exePath, string keyId, int size = 128)
    {
        // Returns the cached PNG for keyId when it is at least as new as the exe. Otherwise it
        // extracts a fresh icon at the given size and stores it. It returns null if extraction
        // yields nothing or any step throws.
        try
        {
            Directory.CreateDirectory(IconCacheDir);

            // ObtenerJuegosInstaladosAsync repeats this same Safe(keyId) derivation to set
            // IconPath, so both must stay in step for IconPath to point at this file.
            var safeKey = Safe(keyId); // ej: AppId; si no hay AppId usa nombre saneado
            var cachePath = Path.Combine(IconCacheDir, safeKey + ".png");

            // Si el cache existe y es más nuevo que el .exe, úsalo
            if (File.Exists(cachePath))
            {
                var cacheTime = File.GetLastWriteTimeUtc(cachePath);
                // Comparing UTC write times means an exe that a game update touched after the PNG
                // was written forces a new extraction.
                var exeTime = File.GetLastWriteTimeUtc(exePath);
                if (cacheTime >= exeTime)
                {
                    // cargar de disco
                    var bytes = File.ReadAllBytes(cachePath);
                    // Reading the bytes first closes the file before decoding. The clone is
                    // returned because img and its stream are disposed when the method exits.
                    using var ms = new MemoryStream(bytes);
                    using var img = Image.FromStream(ms);
                    // devolvemos clone para que el stream del archivo no quede “bloqueado”
                    return (Image)img.Clone();
                }
            }

            // (1) Extrae el icono en alta resolución con PrivateExtractIcons.
            using var highIcon = ExtraerIconoComoImageAltaCalidad(exePath, index: 0, size: size);
            if (highIcon != null)
            {
                // (2) Guarda a cache como PNG
                var tmpPath = cachePath + ".tmp";
                // The PNG is written to a .tmp file first and then takes the place of the old
                // cache file.
                highIcon.Save(tmpPath, System.Drawing.Imaging.ImageFormat.Png);

                // mover atómicamente
                if (File.Exists(cachePath)) File.Delete(cachePath);
                // This File.Move overload throws if the target exists, which is why the old cache
                // file is deleted just above.
                File.Move(tmpPath, cachePath);

                // (3) Devuelve copia independiente para el caller (no bloquear el archivo)
                return (Image)highIcon.Clone();
            }
        }
        catch (Exception ex)
        {
            Debug.WriteLine($"[SteamHelper] Cache icon error ({keyId}): {ex.Message}");
        }

        // Reached when extraction returned null or an exception was caught above.
        return null;
    }

    /// <summary>
    /// Devuelve lista de juegos instalados en Steam (lee todas las librerías).
    /// </summary>
    public static async Task<List<SteamGame>> ObtenerJuegosInstaladosAsync()
    {
        // Only the single Task.Run worker below adds to this list, so Add needs no lock. Each icon
        // task sets properties on its own game object only.
        var juegos = new List<SteamGame>();
        var iconTasks = new List<Task>();

        // The disk scan runs on the thread pool so the caller is not blocked. As a result,
        // JuegoEncontrado is raised on a pool thread, and UI handlers may need to marshal back to
        // their own thread.
        await Task.Run(() =>
        {
            string steamPath = ObtenerRutaSteam();
            // With no Steam registry value, the method returns an empty list.
            if (string.IsNullOrEmpty(steamPath)) return;

            var libraries = ObtenerLibreriasSteam(steamPath);
            foreach (var lib in libraries)
            {
                string appsDir = Path.Combine(lib, "steamapps");
                if (!Directory.Exists(appsDir)) continue;

                string[] acfs = Directory.GetFiles(appsDir, "*.acf");
                foreach (string acf in acfs)
                {
                    var juego = ParsearAcf(acf);
                    // Manifests that fail to parse are skipped, as are entries whose name contains
                    // "Steamworks" in any letter case.
                    if (juego != null && !juego.Name.Contains("Steamworks", StringComparison.OrdinalIgnoreCase))
                    {
                        juego.LibraryPath = lib;
                        juego.InstallFullPath = Path.Combine(lib, "steamapps", "common", juego.InstallDir ?? "");
                        // The executable is resolved here, before the icon task is queued, so that
                        // task reads an ExePath that is already set.
                        juego.ExePath = BuscarExeJuego(juego); // <<< BUSCAR EXE

                        // Carga/extrae icono en background sin bloquear:
                        iconTasks.Add(Task.Run(() =>
                        {
                            try
                            {
                                if (!string.IsNullOrEmpty(juego.ExePath) && File.Exists(juego.ExePath))
                                {
                                    // Falls back to the sanitized name when AppId is null. Safe is
                                    // then applied again to build the same path that
                                    // LoadIconFromCacheOrExtract uses.
                                    string keyId = juego.AppId ?? Safe(juego.Name);
                                    string cachedPath = Path.Combine(IconCacheDir, Safe(keyId) + ".png");
                                    // IconPath is set before extraction, so it can name a file
                                    // that was never written if extraction fails.
                                    juego.IconPath = cachedPath;
                                    juego.Icono = LoadIconFromCacheOrExtract(juego.ExePath, keyId, size: 128);
                                }
                            }
                            catch (Exception ex)
                            {
                                Debug.WriteLine($"⚠️ Error icono {juego.Name}: {ex.Message}");
                            }
                        }));

                        juegos.Add(juego);
                        // Raised before this game's icon task has finished, so handlers may still
                        // see Icono and IconPath unset.
                        JuegoEncontrado?.Invoke(juego); // se dispara en cuanto se encuentra y se procesa el juego
                    }
                }
            }
        });

        // Waits for every icon task, so each returned game has had its icon attempt. Exceptions
        // are caught inside the tasks, so WhenAll does not fault because of them.
        await Task.WhenAll(iconTasks);

        return juegos;
    }

    /// <summary>
    /// Lee la ruta base de Steam desde el registro.
    /// </summary>
    private static string ObtenerRutaSteam()
    {
        // Returns null when the Steam key under HKCU or its SteamPath value is missing.
        using var key = Registry.CurrentUser.OpenSubKey(@"Software\Valve\Steam");
        return key?.GetValue("SteamPath")?.ToString();
    }

    public static bool JuegoInstalado(string nombreJuego)
    {
        // Null or whitespace input returns false before the comparison below.
        if (string.IsNullOrWhiteSpace(nombreJuego)) return false;

        string buscado = Normalize(nombreJuego);

        // Both names go through Normalize, and a game matches if either normalized name contains
        // the other. For example, "Portal 2" becomes "portal2", which matches an installed "Portal
        // 2" and also an installed "Portal", because "portal2" contains "portal".
        return _juegos.Any(j =>
        {
            string nombreNorm = Normalize(j.Name);
            return nombreNorm.Contains(buscado) || buscado.Contains(nombreNorm);
        });
    }
    /// <summary>
    /// Obtiene todas las bibliotecas de Steam (incluyendo discos extra).
    /// </summary>
    private static List<string> ObtenerLibreriasSteam(string steamPath)
    {
        // Returns an empty list when libraryfolders.vdf is missing, even though steamPath exists.
        // Otherwise steamPath comes first, followed by each "path" entry that exists on disk.
        var librerias = new List<string>();
        string vdfPath = Path.Combine(steamPath, "steamapps", "libraryfolders.vdf");
        if (!File.Exists(vdfPath)) return librerias;

        librerias.Add(steamPath);

        string[] lines = File.ReadAllLines(vdfPath);
        foreach (string line in lines)
        {
            string trimmed = line.Trim();
            // The parsing is line based: only trimmed lines that start with the quoted path key
            // count, whatever section they sit in.
            if (trimmed.StartsWith("\"path\""))
            {
                // Searching from index 6 skips the quoted key itself (6 characters), so start
                // lands on the value's opening quote and end on its last quote.
                int start = trimmed.IndexOf('"', 6);
                int end = trimmed.LastIndexOf('"');
                if (start != -1 && end > start)
                {
                    string ruta = trimmed.Substring(start + 1, end - start - 1);
                    // The file escapes backslashes by doubling them, so a value stored as
                    // D:\\SteamLibrary becomes D:\SteamLibrary.
                    ruta = ruta.Replace("\\\\", "\\");
                    if (Directory.Exists(ruta))
                        librerias.Add(ruta);
                }
            }
        }

        return librerias;
    }

    /// <summary>
    /// Parsea un archivo .acf y devuelve un SteamGame.
    /// </summary>
    private static SteamGame ParsearAcf(string acfPath)
    {
        // Reads quoted key/value pairs with regexes, and each pattern takes its first match in the
        // file. appid and name are required. When either is missing, or the file cannot be read,
        // or LastUpdated is out of range for long.Parse or FromUnixTimeSeconds, the method returns
        // null.
        try
        {
            string contenido = File.ReadAllText(acfPath);

            var appIdMatch = Regex.Match(contenido, "\"appid\"\\s*\"(\\d+)\"");
            var nameMatch = Regex.Match(contenido, "\"name\"\\s*\"(.+?)\"");
            var installDirMatch = Regex.Match(contenido, "\"installdir\"\\s*\"(.+?)\"");
            var buildIdMatch = Regex.Match(contenido, "\"buildid\"\\s*\"(\\d+)\"");
            var lastUpdateMatch = Regex.Match(contenido, "\"LastUpdated\"\\s*\"(\\d+)\"");

            if (appIdMatch.Success && nameMatch.Success)
            {
                string? installDir = installDirMatch.Success ? installDirMatch.Groups[1].Value : null;

                return new SteamGame
                {
                    AppId = appIdMatch.Groups[1].Value,
                    Name = nameMatch.Groups[1].Value,
                    InstallDir = installDir,
                    BuildId = buildIdMatch.Success ? buildIdMatch.Groups[1].Value : null,
                    LastUpdate = lastUpdateMatch.Success
                        ? DateTimeOffset.FromUnixTimeSeconds(long.Parse(lastUpdateMatch.Groups[1].Value)).DateTime
                        : null
                };
            }
        }
        catch
        { }

        return null;
    }
    /// <summary>
    /// Comprueba si el juego está actualmente en ejecución.
    /// </summary>
    public static bool EstaCorriendo(SteamGame juego)
    {
        // Passes the game's name and its full install folder; either may be null.
        return ComprobarSiEstaCorriendo(juego.Name, juego.InstallFullPath);
    }


    /// <summary>
    /// Comprueba si un proceso está corriendo en base al nombre o carpeta de instalación.
    /// </summary>
    private static bool ComprobarSiEstaCorriendo(string nombreJuego, string installDir)
    {
        // Starts as an empty array so the finally block can dispose safely even if GetProcesses
        // throws.
        Process[] procesos = Array.Empty<Process>();
        try
        {
            procesos = Process.GetProcesses();

            foreach (var p in procesos)
            {
                string nombreProceso = p.ProcessName;

                // Coincidencia por nombre del juego
                if (nombreJuego != null &&
                    Normalize(nombreJuego) == Normalize(nombreProceso))
                    return true;

                // O por ruta de instalación
                if (!string.IsNullOrEmpty(installDir))
                {
                    try
                    {
                        // Reading MainModule throws for many protected or elevated processes; the
                        // inner catch skips just that process. Any process whose exe path starts
                        // with the install folder counts as running.
                        string path = p.MainModule?.FileName;
                        if (!string.IsNullOrEmpty(path) &&
                            path.StartsWith(installDir, StringComparison.OrdinalIgnoreCase))
                            return true;
                    }
                    catch
                    {
                        // Algunos procesos no permiten leer su ruta
                    }
                }
            }
        }
        catch
        {
            // En caso de denegación por permisos u otro error, ignorar
        }
        finally
        {
            // Every Process from GetProcesses is disposed here, including when the loop returned
            // early.
            foreach (var proc in procesos) proc.Dispose();
        }

        return false;
    }


    public static Icon ExtraerIcono(string rutaExe, int index = 0)
    {
        // index selects which icon resource in the file to read; a zero handle means none was
        // found.
        IntPtr hIcon = ExtractIcon(IntPtr.Zero, rutaExe, index);
        if (hIcon == IntPtr.Zero)
            return null;
        // Cloning gives an Icon that owns its own copy, so the native handle can be destroyed
        // right away.
        Icon icon = (Icon)Icon.FromHandle(hIcon).Clone();
        DestroyIcon(hIcon); // liberamos el handle original
        return icon;
    }

    /// <summary>
    /// Extrae un icono y lo devuelve como Image (escalable y utilizable en WinForms/WPF).
    /// </summary>
    public static System.Drawing.Image ExtraerIconoComoImage(string rutaExe, int index = 0)
    {
        // Same as ExtraerIconoComoImageAltaCalidad, except that it uses ExtractIcon with no
        // requested size.
        var icon = ExtraerIcono(rutaExe, index);
        if (icon == null) return null;

        using (icon)
        using (Bitmap bmp = icon.ToBitmap())
        {
            // The clone outlives the icon and bitmap that the using blocks dispose.
            return (Image)bmp.Clone(); // Clonamos para evitar bloqueo del bitmap
        }
    }

    /// <summary>
    /// Busca el ejecutable real de un juego en su carpeta de instalación.
    /// </summary>
    public static string BuscarExeJuego(SteamGame juego)
    {
        // An exact <Name>.exe in the install root is accepted at once if not filtered out.
        // Otherwise every candidate exe outside the noise folders is scored and the highest score
        // wins. If there are no candidates, it takes the largest top-level exe. It returns null
        // for a missing folder or on any error.
        if (juego == null || string.IsNullOrWhiteSpace(juego.InstallFullPath))
            return null;

        try
        {
            string baseDir = juego.InstallFullPath;
            if (!Directory.Exists(baseDir))
                return null;
            string gameNameNorm = NormalizarNombre(juego.Name);
            // The second form lets titles with Roman numerals match exe names that use digits. For
            // example, "Dark Souls III" also yields "darksouls3".
            string gameNameRomanToArabic = NormalizarNombre(ConvertirRomanosEnNombre(juego.Name));
            // --- 1️⃣ Caso ideal: <InstallDir>\<Name>.exe
            string idealPath = Path.Combine(baseDir, juego.Name + ".exe");
            if (File.Exists(idealPath) && !EsProbablementeInutilExe(idealPath, gameNameNorm))
                return idealPath;
            var candidates = EnumerateExeCandidateFiles(baseDir);

            var scored = new List<(string Path, double Score)>();
            foreach (var exePath in candidates)
            {
                double score = 0;
                string fileName = Path.GetFileName(exePath);
                string exeNameNorm = NormalizarNombre(Path.GetFileNameWithoutExtension(exePath));

                // Names caught by the keyword filter, or too short after normalizing, are left out
                // of the scoring entirely.
                if (EsProbablementeInutilExe(exePath, gameNameNorm))
                    continue;

                // Name score, checked against either normalized form: 100 for an equal name, 60
                // for a prefix, 40 for a contained name.
                if (exeNameNorm == gameNameNorm || exeNameNorm == gameNameRomanToArabic)
                    score += 100;
                else if (exeNameNorm.StartsWith(gameNameNorm) || exeNameNorm.StartsWith(gameNameRomanToArabic))
                    score += 60;
                else if (exeNameNorm.Contains(gameNameNorm) || exeNameNorm.Contains(gameNameRomanToArabic))
                    score += 40;
                int depth = CalcularDepth(baseDir, exePath);
                // Depth bonus: 20 in the root, 15 one folder down, 0 four folders down, and
                // negative deeper than that.
                score += 20 - depth * 5;
                try
                {
                    var fi = new FileInfo(exePath);
                    long size = fi.Length;
                    // Size bonus: 15 above 50 MiB, 8 above 10 MiB.
                    if (size > 50L * 1024 * 1024) score += 15;
                    else if (size > 10L * 1024 * 1024) score += 8;
                }
                catch { }

                try
                {
                    // Adds 30 when the version resource's product name or description contains the
                    // game name.
                    var vi = FileVersionInfo.GetVersionInfo(exePath);
                    var desc = (vi.ProductName + " " + vi.FileDescription).Trim();
                    var descNorm = NormalizarNombre(desc);
                    if (!string.IsNullOrEmpty(descNorm))
                    {
                        if (descNorm.Contains(gameNameNorm) || descNorm.Contains(gameNameRomanToArabic))
                            score += 30;
                    }
                }
                catch { }

                // Worked example: for "Dark Souls III", a root-level DarkSoulsIII.exe of 60 MB
                // whose product name is "DARK SOULS III" scores 100 + 20 + 15 + 30 = 165.
                scored.Add((exePath, score));
            }

            // LINQ ordering is stable, so on a tie the first candidate enumerated wins. An empty
            // list gives the default tuple, whose Path is null.
            var best = scored.OrderByDescending(t => t.Score).FirstOrDefault();
            if (best.Path != null)
                return best.Path;

            // Fallback: the largest top-level exe that passes the same keyword and length filter.
            var fallback = Directory.EnumerateFiles(baseDir, "*.exe", SearchOption.TopDirectoryOnly)
                .Where(p => !EsProbablementeInutilExe(p, gameNameNorm))
                .OrderByDescending(p => new FileInfo(p).Length)
                .FirstOrDefault();

            return string.IsNullOrEmpty(fallback) ? null : fallback;
        }
        catch (Exception ex)
        {
            // Errors here are written to the console rather than to Debug output.
            Console.WriteLine($"❌ Error buscando .exe para '{juego?.Name}': {ex.Message}");
            return null;
        }
    }



    // Normaliza: quita acentos, pasa a minúsculas y elimina todo lo que no sea letra o dígito
    public static string NormalizarNombre(string s)
    {
        // FormD splits accented letters into a base letter plus a combining mark, and the mark is
        // dropped. For example, "Pokémon: Édition" becomes "pokemonedition".
        if (string.IsNullOrWhiteSpace(s)) return string.Empty;
        var normalized = s.Normalize(NormalizationForm.FormD);
        var sb = new StringBuilder(normalized.Length);

        foreach (var ch in normalized)
        {
            var uc = CharUnicodeInfo.GetUnicodeCategory(ch);
            if (uc == UnicodeCategory.NonSpacingMark) continue;

            var lower = char.ToLowerInvariant(ch);
            if (char.IsLetterOrDigit(lower))
                sb.Append(lower);
        }
        return sb.ToString();
    }

    internal static IEnumerable<string> EnumerateDirsSafe(string d)
    {
        // If the listing call itself throws, the result is an empty sequence, so the walk goes on
        // past that folder.
        try { return Directory.EnumerateDirectories(d); } catch { return Array.Empty<string>(); }
    }

    internal static IEnumerable<string> EnumerateFilesSafe(string d)
    {
        // Only the .exe files directly inside d; subfolders are walked by
        // EnumerateExeCandidateFiles.
        try { return Directory.EnumerateFiles(d, "*.exe", SearchOption.TopDirectoryOnly); }
        catch { return Array.Empty<string>(); }
    }



    public static void ExtraerIconosDeJuegos()
    {
        // Resolves each game's exe again and sets Icono at 256 px. A failure on one game is logged
        // and the loop moves on. ExePath and the cache file are not updated.
        foreach (var juego in _juegos)
        {
            try
            {
                // Buscamos su exe
                string rutaExe = BuscarExeJuego(juego);

                if (!string.IsNullOrEmpty(rutaExe))
                {
                    // Extraemos el icono en alta calidad y lo guardamos en el objeto
                    juego.Icono = ExtraerIconoComoImageAltaCalidad(rutaExe, 0, 256);
                }
                if (File.Exists(rutaExe))
                {
                    juego.Icono = ExtraerIconoComoImageAltaCalidad(rutaExe, 0, 256);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Error al extraer icono de '{juego.Name}': {ex.Message}");
            }
        }
    }


    /// <summary>
    /// Unlike ExtractIcon, PrivateExtractIcons can render an icon at a requested pixel size.
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    private static extern int PrivateExtractIcons(
    string lpszFile, int nIconIndex, int cxIcon, int cyIcon, out IntPtr phicon, out int piconid, int nIcons, int flags);

    public static Icon ExtraerIconoAltaCalidad(string rutaExe, int index = 0, int size = 256)
    {
        if (!File.Exists(rutaExe)) return null;

        IntPtr hIcon;
        int id;
        // Asks for one icon at size×size pixels; the return value is the number of icons
        // extracted.
        var count = PrivateExtractIcons(rutaExe, index, size, size, out hIcon, out id, 1, 0);
        if (count <= 0 || hIcon == IntPtr.Zero) return null;

        var icon = (Icon)Icon.FromHandle(hIcon).Clone();
        DestroyIcon(hIcon);
        return icon;
    }

    public static System.Drawing.Image ExtraerIconoComoImageAltaCalidad(string rutaExe, int index = 0, int size = 256)
    {
        var icon = ExtraerIconoAltaCalidad(rutaExe, index, size);
        if (icon == null) return null;

        using (icon)
        using (var bmp = icon.ToBitmap())
            return (System.Drawing.Image)bmp.Clone();
    }
    // --- API pública ---
    public static async Task<List<SteamSearchResult>> BuscarSteamAppsFiltradasAsync(string nombre)
    {
        // Buscar en Steam Store usando el HTML
        string url = $"https://store.steampowered.com/search/?term={Uri.EscapeDataString(nombre)}";
        // Scrapes the Steam store search page with a browser-style User-Agent. A regex pairs each
        // result's app id with its title. Titles with the whole words DLC, Soundtrack, OST, Pack
        // or Bundle are dropped, and the rest are de-duplicated by id and ranked.
        using var http = new HttpClient();
        http.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
        string html = await http.GetStringAsync(url);

        var results = new List<SteamSearchResult>();
        // The lazy [\s\S]*? pairs each data-ds-appid with the first title span after it.
        var regex = new Regex(
            "data-ds-appid=\"(?<id>\\d+)\"[\\s\\S]*?<span class=\"title\">(?<name>[^<]+)</span>",
            RegexOptions.IgnoreCase);

        foreach (Match m in regex.Matches(html))
        {
            if (!int.TryParse(m.Groups["id"].Value, out int appId)) continue;
            var nameFound = WebUtility.HtmlDecode(m.Groups["name"].Value).Trim();

            // Word boundaries mean "Starter Pack" is dropped but a title containing "Packard" is
            // kept.
            if (Regex.IsMatch(nameFound, @"\bDLC\b", RegexOptions.IgnoreCase) ||
                Regex.IsMatch(nameFound, @"\bSoundtrack\b", RegexOptions.IgnoreCase) ||
                Regex.IsMatch(nameFound, @"\bOST\b", RegexOptions.IgnoreCase) ||
                Regex.IsMatch(nameFound, @"\bPack\b", RegexOptions.IgnoreCase) ||
                Regex.IsMatch(nameFound, @"\bBundle\b", RegexOptions.IgnoreCase))
            {
                continue;
            }

            results.Add(new SteamSearchResult { AppId = appId, Name = nameFound });
        }

        // normaliza lo que ha escrito el usuario para comparaciones “igual exactas”
        string normalized = nombre.Trim();

        // At most five results come back. For example, searching "portal" over "Portal 2",
        // "Portal" and "Portal Reloaded" returns "Portal" first as the case-insensitive exact
        // match, then "Portal 2" as the shorter title, then "Portal Reloaded".
        return results
            .DistinctBy(r => r.AppId)
            // Orden: exactos primero, luego por longitud y alfabético
            .OrderByDescending(r => r.Name.Equals(normalized, StringComparison.OrdinalIgnoreCase))
            .ThenBy(r => r.Name.Length)
            .ThenBy(r => r.Name)
            .Take(5)
            .ToList();
    }


    // Intenta API v2 y cae a v0002 si falla
    private static async Task<SteamAppListResponse> DescargarListaAppsSteamAsync()
    {
        // Falls back to the v0002 endpoint only on an HttpRequestException, such as a network
        // error or a failed EnsureSuccessStatusCode. A JSON error or a missing applist from v2
        // propagates instead.
        using var http = new HttpClient();
        http.DefaultRequestHeaders.UserAgent.ParseAdd("InutilLauncher/1.0 (+https://dalletro.es)");

        // v2
        const string v2 = "https://api.steampowered.com/ISteamApps/GetAppList/v2/";
        // v0002
        const string v0002 = "https://api.steampowered.com/ISteamApps/GetAppList/v0002/";

        try
        {
            var resp = await http.GetAsync(v2);
            resp.EnsureSuccessStatusCode();
            var data = await resp.Content.ReadFromJsonAsync<SteamAppListResponse>();
            if (data?.Applist?.Apps == null) throw new InvalidOperationException("Steam devolvió JSON sin 'applist.apps' (v2).");
            return data;
        }
        catch (HttpRequestException)
        {
            var resp = await http.GetAsync(v0002);
            resp.EnsureSuccessStatusCode();
            var data = await resp.Content.ReadFromJsonAsync<SteamAppListResponse>();
            if (data?.Applist?.Apps == null) throw new InvalidOperationException("Steam devolvió JSON sin 'applist.apps' (v0002).");
            return data;
        }
    }

    /// <summary>
    /// The lock wraps only the null checks and the final assignment; the download runs outside it.
    /// </summary>
    private static readonly object _steamLock = new();
    private static List<SteamAppInfo> _steamAppCache;

    /// <summary>
    /// Downloads the full Steam app list once and keeps entries with trimmed, non-blank names.
    /// Unlike DescargarListaAppsSteamAsync, any exception from v2 triggers the v0002 fallback.
    /// </summary>
    private static async Task AsegurarSteamAppCacheAsync()
    {
        // Si ya está cargada, no volver a descargar
        if (_steamAppCache != null) return;

        lock (_steamLock)
        {
            if (_steamAppCache != null) return;
        }

        using var http = new HttpClient();
        http.DefaultRequestHeaders.UserAgent.ParseAdd("InutilLauncher/1.0 (+https://dalletro.es)");

        const string v2 = "https://api.steampowered.com/ISteamApps/GetAppList/v2/";
        const string v0002 = "https://api.steampowered.com/ISteamApps/GetAppList/v0002/";

        SteamAppListResponse data = null;

        try
        {
            var resp = await http.GetAsync(v2);
            resp.EnsureSuccessStatusCode();
            data = await resp.Content.ReadFromJsonAsync<SteamAppListResponse>();
        }
        catch
        {
            // fallback a v0002 si falla
            var resp = await http.GetAsync(v0002);
            resp.EnsureSuccessStatusCode();
            data = await resp.Content.ReadFromJsonAsync<SteamAppListResponse>();
        }

        // Throwing here leaves _steamAppCache null, so a later call tries the download again.
        if (data?.Applist?.Apps == null)
            throw new InvalidOperationException("No se pudo obtener la lista de apps de Steam");

        lock (_steamLock)
        {
            _steamAppCache = data.Applist.Apps
                .Where(a => !string.IsNullOrWhiteSpace(a.Name))
                .Select(a => new SteamAppInfo
                {
                    AppId = a.AppId,
                    Name = a.Name.Trim()
                })
                .ToList();
        }
    }


    /// <summary>
    /// Lighter than NormalizarNombre: it uses culture-sensitive ToLower and does not strip accents.
    /// For example, "Pokémon" becomes "pokémon", not "pokemon".
    /// </summary>
    internal static string Normalize(string s)
    {
        if (string.IsNullOrWhiteSpace(s)) return string.Empty;
        return new string(s.ToLower()
            .Where(char.IsLetterOrDigit)
            .ToArray());
    }


    // Enumera .exe en baseDir y subcarpetas, excluyendo carpetas ruido
    internal static IEnumerable<string> EnumerateExeCandidateFiles(string baseDir)
    {
        // Folders with these names are skipped case-insensitively at any depth, together with
        // everything beneath them; the name of baseDir itself is never checked.
        var set = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "_CommonRedist","CommonRedist","Redist","Redistributables","DirectX","DXRedist","DotNet",
            "Support","Prereq","Prereqs","VCRedist","VC","VC2015","VC2019","EasyAntiCheat","BattlEye",
            "Tools","Launcher","Installers","_Installer"
        };

        // Depth-first walk with an explicit stack. Files are yielded lazily as each folder is
        // popped, so callers can stop early.
        var stack = new Stack<string>();
        stack.Push(baseDir);

        while (stack.Count > 0)
        {
            var dir = stack.Pop();

            // subcarpetas
            foreach (var sub in EnumerateDirsSafe(dir))
            {
                var name = Path.GetFileName(sub);
                if (!set.Contains(name)) stack.Push(sub);
            }

            // exes de este nivel
            foreach (var file in EnumerateFilesSafe(dir))
                yield return file;
        }
    }
    /// <summary>
    /// Counts separators in the path relative to baseDir. For example, with baseDir C:\G and path
    /// C:\G\bin\x64\game.exe, the relative path is bin\x64\game.exe, giving depth 2. A path outside
    /// baseDir is counted in full.
    /// </summary>
    internal static int CalcularDepth(string baseDir, string path)
    {
        var rel = path.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase)
            ? path.Substring(baseDir.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
            : path;
        return rel.Count(c => c == Path.DirectorySeparatorChar || c == Path.AltDirectorySeparatorChar);
    }
    /// <summary>
    /// Indica si un .exe parece "inútil" (instalador, updater, anti-cheat...) en vez de juego principal.
    /// </summary>
    internal static bool EsProbablementeInutilExe(string exePath, string gameNameNorm)
    {
        // Substring keyword test on the lowercased file name. A keyword is ignored when the
        // normalized game name also contains it. For example, setup.exe is rejected unless the
        // game's name contains "setup".
        var fileNameNoExt = Path.GetFileNameWithoutExtension(exePath).ToLowerInvariant();

        string[] blacklist =
        {
            "launcher","install","installer","setup","unins","updater","patch","patcher",
            "config","options","tool","tools","editor","benchmark","server",
            "dedicated","helper","report","reporter","crash","crashhandler",
            "steamerrorreporter","steamservice","cef","unitycrashhandler",
            "vulkaninfo","dxsetup","vcredist","opengl",

            // Anti-cheat / ruido típico
            "anticheat","eac","easyanticheat","battleye","belauncher"
        };

        if (blacklist.Any(k => fileNameNoExt.Contains(k) && !gameNameNorm.Contains(k)))
            return true;

        // Demasiado corto tras normalizar -> casi seguro basura
        var normFile = NormalizarNombre(fileNameNoExt);
        // Very short names are rejected. For example, GG.exe normalizes to "gg" (2 characters) and
        // is treated as not the game.
        if (normFile.Length <= 2)
            return true;

        return false;
    }

    // Helper para transformar numerales romanos en el título a números arábigos
    internal static string ConvertirRomanosEnNombre(string name)
    {
        // Each numeral is replaced only as a whole word because of \b. For example, "Civilization
        // VI" becomes "civilization 6". "i" and numerals above ten are not mapped.
        var map = new (string roman, string number)[]
        {
            ("viii", "8"),
            ("vii",  "7"),
            ("vi",   "6"),
            ("iv",   "4"),
            ("iii",  "3"),
            ("ii",   "2"),
            ("ix",   "9"),
            ("x",    "10"),
            ("v",    "5"),
        };

        // The whole name is lowercased, and the padding spaces are trimmed off again on return.
        var resultado = " " + name.ToLowerInvariant() + " ";
        foreach (var (roman, number) in map)
        {
            resultado = Regex.Replace(
                resultado,
                $@"\b{roman}\b",
                number,
                RegexOptions.IgnoreCase
            );
        }
        return resultado.Trim();
    }

}
