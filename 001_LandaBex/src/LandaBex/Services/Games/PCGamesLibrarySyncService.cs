/*
 * Runs one background pass that counts games newly appearing in the two store libraries and
 * records newly found local executables in a JSON pending file. StartBackgroundSync uses an
 * interlocked flag so runs never overlap, then SyncAsync calls each enabled source in a fixed
 * order, sums their counts and sends one toast if the sum is positive. The store sources compare
 * keys taken before and after a refresh. The local source scans the chosen folders, keeps one
 * candidate per normalized key and appends only executables not already in a category or the
 * pending list. The pending file is read by LoadPendingDetected and rewritten whole by
 * RemovePendingDetected and SavePendingDetected.
 */
using Inutil_Launcher.helpers;
using LandaBex.Helpers;
using LandaBex.Helpers.MainWindow;
using LandaBex.Models;
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace LandaBex.Services.Games;

public static class PCGamesLibrarySyncService
{
    private static readonly string PendingDetectedPath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "Inutil_Launcher",
        "pcgames_detected_pending.json");
    /// <summary>
    /// Holds 1 from the moment a pass is queued until it ends, and 0 otherwise.
    /// </summary>
    private static int _running;

    public static void StartBackgroundSync()
    {
        // Exchange sets the flag and returns its old value in one atomic step, so of two
        // simultaneous callers only one sees 0 and starts a pass.
        if (Interlocked.Exchange(ref _running, 1) == 1) return;

        _ = Task.Run(async () =>
        {
            try
            {
                // Settings are read only after this 1.5 second wait, so the pass uses the values
                // current at that moment.
                await Task.Delay(1500);
                await SyncAsync(SettingsManager.Settings);
            }
            catch (Exception ex)
            {
                // An exception from any source ends the whole pass, so counts gathered from
                // earlier sources are lost and no toast is sent.
                Debug.WriteLine($"[PCGamesLibrarySyncService] Error: {ex.Message}");
            }
            finally
            {
                // Reset in finally, so a later call can start a new pass even after a failure.
                Interlocked.Exchange(ref _running, 0);
            }
        });
    }

    private static async Task SyncAsync(LauncherSettings settings)
    {
        int totalNew = 0;

        if (settings.SteamLoadOnStartup)
            totalNew += await SyncSteamAsync();
        if (settings.EpicAutoScan)
            totalNew += await SyncEpicAsync();
        if (settings.ManualGamesAutoScanOnStartup)
            totalNew += await SyncLocalPcGamesAsync(GetManualGameFolders(settings));

        // Sources only add to the total. For example, 2 new store entries plus 1 local find give 3
        // and the plural message; a total of 0 sends nothing.
        if (totalNew > 0)
        {
            WindowsToastHelper.Enviar(
                "PC Games",
                totalNew == 1 ? "Se ha detectado 1 juego nuevo." : $"Se han detectado {totalNew} juegos nuevos.",
                Path.Combine(AppContext.BaseDirectory, "Assets/Icons/InutilInside.ico"));
        }
    }

    private static async Task<int> SyncSteamAsync()
    {
        // Blank app ids are ignored. Only ids absent from this snapshot count as new, so games
        // removed by the reload never lower the result.
        var before = SteamHelper.ObtenerJuegosDesdeCache()
            .Select(x => x.AppId)
            .Where(x => !string.IsNullOrWhiteSpace(x))
            .ToHashSet(StringComparer.OrdinalIgnoreCase);

        await SteamHelper.RecargarDesdeSteam();

        return SteamHelper.ObtenerJuegosDesdeCache()
            .Count(x => !string.IsNullOrWhiteSpace(x.AppId) && !before.Contains(x.AppId));
    }

    private static async Task<int> SyncEpicAsync()
    {
        // Uses the same before/after comparison as the other store, keyed by GetEpicKey.
        var before = EpicGamesService.Games
            .Select(GetEpicKey)
            .Where(x => !string.IsNullOrWhiteSpace(x))
            .ToHashSet(StringComparer.OrdinalIgnoreCase);

        await EpicGamesService.RefreshAsync();

        return EpicGamesService.Games.Count(x =>
        {
            var key = GetEpicKey(x);
            return !string.IsNullOrWhiteSpace(key) && !before.Contains(key);
        });
    }

    private static async Task<int> SyncLocalPcGamesAsync(IReadOnlyList<string> folders)
    {
        // With no folders, returns 0 before reading categories or the pending file.
        if (folders.Count == 0) return 0;

        var categories = PCGameHelper.CargarSeccionesJuegos();
        // existing holds only executables already in saved categories and filters scan results.
        // known also holds pending executables and filters the final additions, so entries already
        // pending are neither re-added nor counted.
        var existing = categories
            .SelectMany(x => x.Juegos)
            .Select(x => x.RutaEjecutable)
            .Where(x => !string.IsNullOrWhiteSpace(x))
            .ToHashSet(StringComparer.OrdinalIgnoreCase);

        var pending = LoadPendingDetected();
        var known = existing
            .Concat(pending.Select(x => x.Executable))
            .Where(x => !string.IsNullOrWhiteSpace(x))
            .ToHashSet(StringComparer.OrdinalIgnoreCase);

        // Keyed by BuildCandidateKey, so several executables from one game folder collapse to a
        // single entry.
        var candidates = new Dictionary<string, PendingPCGameCandidate>(StringComparer.OrdinalIgnoreCase);

        // Folders that no longer exist are skipped without error.
        foreach (var folder in folders.Where(Directory.Exists))
        {
            var scan = await GameScannerHelper.EscanearRutaAsync(folder);
            foreach (var candidate in scan.JuegosDetectados)
            {
                if (string.IsNullOrWhiteSpace(candidate.Executable) || !File.Exists(candidate.Executable))
                    continue;

                if (existing.Contains(candidate.Executable))
                    continue;

                var key = BuildCandidateKey(candidate);
                if (string.IsNullOrWhiteSpace(key)) continue;

                // When the key is already taken, the incoming candidate is dropped if
                // IsBetterCandidate returns true; otherwise it replaces the stored one.
                if (candidates.TryGetValue(key, out var current) && IsBetterCandidate(current, candidate))
                    continue;

                candidates[key] = new PendingPCGameCandidate
                {
                    Name = candidate.Nombre,
                    Executable = candidate.Executable,
                    InstallFolder = candidate.RutaCarpeta,
                    SizeBytes = candidate.TamanoCarpeta,
                    DetectedAt = DateTime.Now
                };
            }
        }

        int added = 0;
        foreach (var candidate in candidates.Values)
        {
            // HashSet.Add returns false for a path already present, ignoring case. This blocks
            // executables that are already known and also a second key that points to the same
            // executable.
            if (!known.Add(candidate.Executable))
                continue;

            pending.Add(candidate);
            added++;
        }

        // The file is written only when something was added.
        if (added > 0)
            SavePendingDetected(pending);

        return added;
    }

    public static List<PendingPCGameCandidate> LoadPendingDetected()
    {
        try
        {
            // A missing file, a read error or invalid JSON all yield an empty list, so callers
            // never see null.
            if (!File.Exists(PendingDetectedPath)) return new List<PendingPCGameCandidate>();
            var json = File.ReadAllText(PendingDetectedPath);
            return JsonSerializer.Deserialize<List<PendingPCGameCandidate>>(json) ?? new List<PendingPCGameCandidate>();
        }
        catch
        {
            return new List<PendingPCGameCandidate>();
        }
    }

    public static void RemovePendingDetected(IEnumerable<string> executables)
    {
        // Blank paths are ignored, and if none remain the file is left untouched.
        var removeSet = executables
            .Where(x => !string.IsNullOrWhiteSpace(x))
            .ToHashSet(StringComparer.OrdinalIgnoreCase);
        if (removeSet.Count == 0) return;

        var current = LoadPendingDetected();
        var filtered = current.Where(x => !removeSet.Contains(x.Executable)).ToList();
        // The file is rewritten even when no entry matched.
        SavePendingDetected(filtered);
    }

    private static void SavePendingDetected(List<PendingPCGameCandidate> candidates)
    {
        var dir = Path.GetDirectoryName(PendingDetectedPath)!;
        Directory.CreateDirectory(dir);

        // Before writing, drops entries with blank executables, keeps the first entry per
        // executable ignoring case, and sorts by name. Because new candidates are appended after
        // older ones, the older entry survives.
        var json = JsonSerializer.Serialize(
            candidates
                .Where(x => !string.IsNullOrWhiteSpace(x.Executable))
                .GroupBy(x => x.Executable, StringComparer.OrdinalIgnoreCase)
                .Select(x => x.First())
                .OrderBy(x => x.Name)
                .ToList(),
            new JsonSerializerOptions { WriteIndented = true });

        File.WriteAllText(PendingDetectedPath, json);
    }

    /// <summary>
    /// Builds a key from the normalized folder name and game name. For example, Nombre
    /// "HollowKnight" with executable D:\Games\HollowKnight\hk.exe gives "hollow knight:hollow
    /// knight". If the name normalizes to empty, the key is the folder part alone.
    /// </summary>
    private static string BuildCandidateKey(GameCandidate candidate)
    {
        var gameName = NormalizeGameName(candidate.Nombre);
        if (string.IsNullOrWhiteSpace(gameName))
            gameName = NormalizeGameName(Path.GetFileNameWithoutExtension(candidate.Executable));

        var folder = Path.GetDirectoryName(candidate.Executable) ?? string.Empty;
        var normalizedFolderName = NormalizeGameName(new DirectoryInfo(folder).Name);

        return string.IsNullOrWhiteSpace(gameName) ? normalizedFolderName : $"{normalizedFolderName}:{gameName}";
    }

    /// <summary>
    /// Returns true when the stored candidate stays. It gives false when the incoming executable's
    /// file name equals its game name while the stored one's does not; otherwise true when the
    /// incoming folder size is not larger. For example, stored 2 GB and incoming 1 GB gives true;
    /// incoming 3 GB with no name match gives false.
    /// </summary>
    private static bool IsBetterCandidate(PendingPCGameCandidate current, GameCandidate incoming)
    {
        var currentExeName = Path.GetFileNameWithoutExtension(current.Executable);
        var incomingExeName = Path.GetFileNameWithoutExtension(incoming.Executable);

        if (incomingExeName.Equals(incoming.Nombre, StringComparison.OrdinalIgnoreCase) &&
            !currentExeName.Equals(current.Name, StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        return incoming.TamanoCarpeta <= current.SizeBytes;
    }

    /// <summary>
    /// Splits camel case, lowercases, removes a fixed set of build words and collapses punctuation
    /// into single spaces. For example, "MyGame-Win64-Shipping" becomes "my game-win64-shipping",
    /// then "my" once "game", "win64" and "shipping" are removed.
    /// </summary>
    private static string NormalizeGameName(string value)
    {
        if (string.IsNullOrWhiteSpace(value)) return string.Empty;

        var split = Regex.Replace(value, "(?<=[a-z0-9])(?=[A-Z])", " ");
        var lower = split.ToLowerInvariant();
        lower = Regex.Replace(lower, @"\b(launcher|shipping|win64|win32|x64|x86|game|client|server|crash|reporter|handler|binaries)\b", " ");
        lower = Regex.Replace(lower, @"[^a-z0-9]+", " ");
        return Regex.Replace(lower, @"\s+", " ").Trim();
    }

    private static List<string> GetManualGameFolders(LauncherSettings settings)
    {
        // Trims the folder list and puts the single ManualGamesFolder first when it is not already
        // listed, then removes duplicates ignoring case.
        var folders = (settings.ManualGamesFolders ?? new List<string>())
            .Where(x => !string.IsNullOrWhiteSpace(x))
            .Select(x => x.Trim())
            .ToList();

        if (!string.IsNullOrWhiteSpace(settings.ManualGamesFolder) &&
            !folders.Contains(settings.ManualGamesFolder, StringComparer.OrdinalIgnoreCase))
        {
            folders.Insert(0, settings.ManualGamesFolder.Trim());
        }

        return folders.Distinct(StringComparer.OrdinalIgnoreCase).ToList();
    }

    /// <summary>
    /// Uses AppName, falls back to DisplayName, and gives an empty key (skipped by callers) when
    /// both are missing.
    /// </summary>
    private static string GetEpicKey(EpicGame game)
        => string.IsNullOrWhiteSpace(game.AppName) ? game.DisplayName ?? string.Empty : game.AppName;
}

/// <summary>
/// One entry in the pending JSON file. Executable is its identity for duplicate checks and removal.
/// </summary>
public sealed class PendingPCGameCandidate
{
    public string Name { get; set; } = string.Empty;
    public string Executable { get; set; } = string.Empty;
    public string InstallFolder { get; set; } = string.Empty;
    public long SizeBytes { get; set; }
    public DateTime DetectedAt { get; set; }
}
