/*
 * Reads and writes the launcher's preferences as indented JSON in a folder under the user's local
 * application data, and exposes one shared instance through a static holder. Loading deserializes
 * the file, applies a one-time migration that forces the home page mode, and rewrites the file
 * only when that migration changed something. A missing file or any failure while loading yields
 * default settings, so startup always gets an object. Saving through the holder replaces the
 * shared instance before writing, so later readers see the same object that was written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using LandaBex;
using LandaBex.Models.Calmezo;

public class LauncherSettings
{
    private static readonly string SettingsFileName = "launcher_settings.json";
    /// <summary>
    /// Stored in AppliedHomePageModeMigrationId once the migration has run; the check ignores
    /// letter case.
    /// </summary>
    private const string HomePageModeMigrationId = "home_default_torrent_v2_2026_06";

    public string HomeSteamMode { get; set; }

    /// <summary>
    /// Runs the steps in a fixed order: locate the file, deserialize, migrate, save if migrated,
    /// and return.
    /// </summary>
    public static LauncherSettings Load()
    {
        try
        {
            string dir = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Inutil_Launcher"
            );
            string file = Path.Combine(dir, SettingsFileName);

            // A first run with no file gets defaults already stamped with the migration id, so
            // once these settings are saved, later loads do not migrate them again.
            if (!File.Exists(file))
            {
                return new LauncherSettings
                {
                    AppliedHomePageModeMigrationId = HomePageModeMigrationId
                };
            }

            string json = File.ReadAllText(file);
            // Uses default serializer options, so property names must match exactly; properties
            // missing from the file keep the initializer values declared below.
            var loaded = JsonSerializer.Deserialize<LauncherSettings>(json);

            // A file containing the JSON literal null deserializes to null, and it is replaced by
            // defaults here.
            if (loaded == null)
                loaded = new LauncherSettings();

            // Rewrites the file only when a migration ran, so ordinary loads leave it untouched.
            if (ApplyOneTimeMigrations(loaded))
                Save(loaded);

            return loaded;
        }
        catch
        {
            // fallback
            return new LauncherSettings();
        }
    }

    /// <summary>
    /// Returns true when it changed the object. Example: a file saved with
    /// AppliedHomePageModeMigrationId "" has HomePageMode set to "TorrentV2" and the id stored, so
    /// this returns true; the next load finds a matching id and returns false.
    /// </summary>
    private static bool ApplyOneTimeMigrations(LauncherSettings settings)
    {
        bool changed = false;

        if (!string.Equals(settings.AppliedHomePageModeMigrationId, HomePageModeMigrationId, StringComparison.OrdinalIgnoreCase))
        {
            settings.HomePageMode = "TorrentV2";
            settings.AppliedHomePageModeMigrationId = HomePageModeMigrationId;
            changed = true;
        }

        return changed;
    }

    /// <summary>
    /// Uses the same folder and file name as Load and replaces the whole file with indented JSON;
    /// exceptions are not caught here and reach the caller.
    /// </summary>
    public static void Save(LauncherSettings settings)
    {
        string dir = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "Inutil_Launcher"
        );
        string file = Path.Combine(dir, SettingsFileName);
        Directory.CreateDirectory(dir);

        string json = JsonSerializer.Serialize(settings, new JsonSerializerOptions
        {
            WriteIndented = true
        });
        File.WriteAllText(file, json);
    }

    /// <summary>
    /// The Sidebar flags choose which navigation sections are shown; files without a flag get these
    /// defaults on load.
    /// </summary>
    public bool SidebarHome { get; set; } = true;
    public bool SidebarComunidad { get; set; } = true;
    public bool SidebarServers { get; set; } = true;
    public bool SidebarMinecraft { get; set; } = false;
    public bool SidebarSteam { get; set; } = true;
    public bool SidebarEpic { get; set; } = false;
    public bool SidebarLuna { get; set; } = false;
    public bool SidebarPCGames { get; set; } = false;
    public bool SidebarTorrent { get; set; } = true;
    public bool SidebarTV { get; set; } = true;
    public bool SidebarEmulator { get; set; } = true;
    public bool SidebarPerformance { get; set; } = false;
    public bool PerformanceRunAsAdministrator { get; set; } = false;
    public bool PerformanceGameOptimizationEnabled { get; set; } = true;
    public bool PerformanceGpuControlsEnabled { get; set; } = true;
    public string PerformanceGpuFanMode { get; set; } = "Automatico";
    public double PerformanceGpuFanManualPercent { get; set; } = 55;
    public int PerformanceGpuFanVisualSystem { get; set; } = 0;
    public int PerformanceGpuFanTargetIndex { get; set; } = -1;
    public string PerformanceGpuFanTargetName { get; set; } = string.Empty;
    public bool CalmezoStartOnLauncherStart { get; set; } = false;
    public string CalmezoMonitorDeviceName { get; set; } = string.Empty;
    public int CalmezoIconSize { get; set; } = 86;
    public string CalmezoSoundOutputDeviceId { get; set; } = "default";
    public bool CalmezoSoundMonitorEnabled { get; set; } = true;
    public string CalmezoSoundMonitorDeviceId { get; set; } = "default";
    /// <summary>
    /// List properties start empty, so a file that omits them still deserializes to usable empty
    /// lists.
    /// </summary>
    public List<CalmezoTopButtonSetting> CalmezoButtons { get; set; } = new List<CalmezoTopButtonSetting>();
    /// <summary>
    /// The default equals the value the migration writes, so new and migrated settings start on the
    /// same home page.
    /// </summary>
    public string HomePageMode { get; set; } = "TorrentV2";
    /// <summary>
    /// An empty default means a file without this field does not match the migration id, so the
    /// migration applies on its first load.
    /// </summary>
    public string AppliedHomePageModeMigrationId { get; set; } = "";
    public string CustomHomePageUrl { get; set; } = "";
    public string EpicFilterMode { get; set; } = "all";
    public bool ShowOnlyActiveServers { get; set; } = false;
    public bool StartWithWindows { get; set; } = false;
    public bool LastUpdatesPopupSeen { get; set; } = false;
    public string VoipMicrophoneDevice { get; set; } = "default";
    public string VoipOutputDevice { get; set; } = "default";
    public string VoipWebcamDevice { get; set; } = "default";
    public string VoipScreenDevice { get; set; } = string.Empty;
    public int VoipMicSensitivity { get; set; } = 50;
    public int VoipOutputVolume { get; set; } = 80;
    public bool VoipNoiseSuppression { get; set; } = true;
    public bool VoipAutoGain { get; set; } = true;
    public bool ControllerInputEnabled { get; set; } = true;
    public string ControllerSelectedSystemId { get; set; } = "arcade";
    public string ControllerSelectedDeviceId { get; set; } = string.Empty;
    public List<LandaBex.Models.Devices.ControllerButtonMapping> ControllerMappings { get; set; } =
        new List<LandaBex.Models.Devices.ControllerButtonMapping>();
    public string SteamPath { get; set; } = string.Empty;
    public string SteamLibraryVdf { get; set; } = string.Empty;
    public bool SteamLoadOnStartup { get; set; } = true;
    public bool InutilDockCustomEnabled { get; set; } = false;
    public List<string> EnabledGameCloseLauncher { get; set; } = new List<string>();
    public string EpicLauncherPath { get; set; } = string.Empty;
    public bool EpicAutoScan { get; set; } = true;
    public string UrlWebDefaultSiteGames { get; set; } = "https://www.instant-gaming.com/es/";
    public string ManualGamesFolder { get; set; } = string.Empty;
    /// <summary>
    /// Kept next to the single ManualGamesFolder string, and both are written to and read from the
    /// file independently.
    /// </summary>
    public List<string> ManualGamesFolders { get; set; } = new List<string>();
    public int ManualGamesDetectionModeIndex { get; set; } = 1;
    public bool ManualGamesSmartDetect { get; set; } = true;
    public bool ManualGamesAutoScanOnStartup { get; set; } = true;
    public bool MinimizarAIniciarJuego { get; set; } = false;
    public string TVPlayerPath { get; set; } = string.Empty;
    public string TVListsFolder { get; set; } = string.Empty;
    public bool TVUseInternalPlayer { get; set; } = false;
    public string TorrentDownloadFolder { get; set; } = string.Empty;
    public string TorrentCreateFolder { get; set; } = string.Empty;
    public int TorrentMaxDownloads { get; set; } = 3;
    public int TorrentDownloadLimitKbps { get; set; } = 0;
    public bool TorrentAutoResume { get; set; } = true;
    public bool TorrentSaveCategories { get; set; } = true;
    public string Gamertag { get; set; } = string.Empty;
    public int LanguageIndex { get; set; } = 0;
    public int ThemeIndex { get; set; } = 0;
    public bool AutoLoginThisDevice { get; set; } = true;
    public bool OcultarDockEnFullscreen { get; set; } = false;
    public bool DockEnabled { get; set; } = true;
    public bool DockEnTodasPantallas { get; set; } = true;
    /// <summary>
    /// Starts empty and is stored as a plain JSON array of integers.
    /// </summary>
    public List<int> DockPantallasActivas { get; set; } = new List<int>();
    public int DockIconWidth { get; set; } = 64;
    public int DockIconHeight { get; set; } = 64;
    public int DockIconSpacing { get; set; } = 14;
    public int DockIconCornerRadius { get; set; } = 8;
    public int DockIconPadding { get; set; } = 4;
    public bool DockFondoAutoSize { get; set; } = true;
    public int DockFondoHeight { get; set; } = 80;

    public bool DockAutoHide { get; set; } = true;
    public int DockAutoHideSegundos { get; set; } = 3;

    public string DockApplyColorTo { get; set; } = "Fondo";
    public string DockIconBackgroundHex { get; set; } = "#0066CC";
    public string DockBackgroundHex { get; set; } = "#202020";
    public bool DockBackgroundTransparent { get; set; } = false;
    /// <summary>
    /// With no enum converter configured, the serializer writes this enum as its numeric value.
    /// </summary>
    public CloseBehavior CloseBehavior { get; set; } = CloseBehavior.Ask;
}

/// <summary>
/// Holds the process-wide settings instance. The static constructor calls Load exactly once, before
/// the first access to any member, so every reader shares the same object.
/// </summary>
public static class SettingsManager
{
    public static LauncherSettings Settings { get; private set; }
    static SettingsManager() => Settings = LauncherSettings.Load();
    public static void Save(LauncherSettings settings)
    {
        // Replaces the shared reference before writing, so the in-memory settings change even if
        // the write then throws.
        Settings = settings;
        LauncherSettings.Save(settings);
    }

    /// <summary>
    /// Aplica un cambio sobre los ajustes compartidos y los guarda.
    /// </summary>
    public static void UpdateSetting(Action<LauncherSettings> update)
    {
        update(Settings);
        Save(Settings);
    }
}
