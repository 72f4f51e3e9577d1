/*
 * Persists the launcher's user preferences as indented JSON in a folder under the local
 * application data directory. LauncherSettings holds every preference with its default value and
 * has static Load and Save methods that share the same folder and file name. SettingsManager calls
 * Load once in its static constructor and exposes that instance to the rest of the app. Load falls
 * back to a fresh default instance when the file is absent, unreadable, malformed or deserializes
 * to null. Save creates the folder if needed and overwrites the file, letting any I/O or
 * serialization exception reach its caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json; 
using Windows.Gaming.Input;
using Windows.ApplicationModel.Core;
using Microsoft.UI.Xaml;

namespace LandaBex.Services
{
    public class LauncherSettings
    {
        /// <summary>
        /// Load and Save both combine this name with the same folder, so renaming it makes Load
        /// miss an existing file and return defaults.
        /// </summary>
        private static readonly string SettingsFileName = "launcher_settings.json";

        /// <summary>
        /// Every step sits inside the try, so Load catches its own exceptions and always hands back
        /// an instance, never null.
        /// </summary>
        public static LauncherSettings Load()
        {
            try
            {
                // This folder expression is repeated in Save; the two must stay identical or
                // settings are written to one place and read from another.
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Inutil_Launcher");
                string path = Path.Combine(folder, SettingsFileName);
                if (!File.Exists(path))
                    return new LauncherSettings();

                string json = File.ReadAllText(path);
                // System.Text.Json creates the object with the parameterless constructor and then
                // sets only the properties present in the JSON, so a key missing from an older
                // file keeps its initializer default below.
                var settings = JsonSerializer.Deserialize<LauncherSettings>(json);
                // A file containing the JSON literal null deserializes to null, which is replaced
                // here by defaults.
                return settings ?? new LauncherSettings();
            }
            catch
            {
                // Malformed JSON, access errors or a type mismatch all end here, so a corrupt file
                // silently yields defaults and is overwritten on the next Save.
                return new LauncherSettings();
            }
        }

        /// <summary>
        /// Save has no try/catch, unlike Load, so a locked file or denied access throws to the
        /// caller.
        /// </summary>
        public static void Save(LauncherSettings settings)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Inutil_Launcher");
            // CreateDirectory does nothing when the folder already exists, so calling it on every
            // save costs nothing extra.
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, SettingsFileName);
            // All public properties are written, including null ones such as HomeSteamMode, and
            // indentation keeps the file readable by hand.
            string json = JsonSerializer.Serialize(settings, new JsonSerializerOptions { WriteIndented = true });
            File.WriteAllText(path, json);
        }

        // Sidebar visibility
        public bool SidebarHome { get; set; } = true;
        public bool SidebarComunidad { get; set; } = true;
        public bool SidebarServers { get; set; } = true;
        public bool SidebarSteam { get; set; } = true;
        public bool SidebarEpic { get; set; } = true;
        public bool SidebarLuna { get; set; } = false;
        public bool SidebarPCGames { get; set; } = true;
        public bool SidebarTorrent { get; set; } = true;
        public bool SidebarTV { get; set; } = true;
        public bool SidebarEmulator { get; set; } = true;

        // Home page settings (persisted)
        public string HomeSteamMode { get; set; }
        public string HomePageMode { get; set; } = "steam"; // "steam", "custom", "closed"
        public string CustomHomePageUrl { get; set; } = ""; // used when HomePageMode == "custom"
        // Epic filter mode
        public string EpicFilterMode { get; set; } = "all"; // "all" or "free"

        public bool ShowOnlyActiveServers { get; set; } = false;

        // Others
        public bool StartWithWindows { get; set; } = false;
        public bool LastUpdatesPopupSeen { get; set; } = false;

        // VoIP audio settings
        public string VoipMicrophoneDevice { get; set; } = "default";
        public string VoipOutputDevice { get; set; } = "default";
        public string VoipWebcamDevice { get; set; } = "default";
        /// <summary>
        /// The 0-100 range is not enforced here; the auto-property stores any int, including
        /// out-of-range values read from the file.
        /// </summary>
        public int VoipMicSensitivity { get; set; } = 50; // 0-100
        public int VoipOutputVolume { get; set; } = 80; // 0-100
        public bool VoipNoiseSuppression { get; set; } = true;
        public bool VoipAutoGain { get; set; } = true;

        // Steam settings
        public string SteamPath { get; set; } = string.Empty;
        public string SteamLibraryVdf { get; set; } = string.Empty;
        public bool SteamLoadOnStartup { get; set; } = true;
        public bool InutilDockCustomEnabled { get; set; } = false;
        /// <summary>
        /// Starts empty, but an explicit null in the JSON file replaces the list with null after
        /// Load.
        /// </summary>
        public List<string> EnabledGameCloseLauncher { get; set; } = new();

        // Epic settings
        public string EpicLauncherPath { get; set; } = string.Empty;
        public bool EpicAutoScan { get; set; } = true;

        // Web browser settings
        public string UrlWebDefaultSiteGames { get; set; } = "https://www.instant-gaming.com/es/";

        // PCGames / ManualGames settings
        public string ManualGamesFolder { get; set; } = string.Empty;        // carpeta principal
        public int ManualGamesDetectionModeIndex { get; set; } = 1;          // 0=all,1=top,2=sub1 (igual que el ComboBox)
        public bool ManualGamesSmartDetect { get; set; } = true;             // smart detection on/off
        public bool MinimizarAIniciarJuego { get; set; } = false;

        // TV / PlayIPTV settings
        public string TVPlayerPath { get; set; } = string.Empty;              // ruta a PlayIPTV.exe
        public string TVListsFolder { get; set; } = string.Empty;             // carpeta de listas .m3u/.ts

        // TV IPTV Internal Player
        public bool TVUseInternalPlayer { get; set; } = false; // Usar reproductor interno
        // Torrent Client settings
        public string TorrentDownloadFolder { get; set; } = string.Empty;
        public string TorrentCreateFolder { get; set; } = string.Empty;
        public int TorrentMaxDownloads { get; set; } = 3;
        public int TorrentDownloadLimitKbps { get; set; } = 0;  // 0 = sin límite
        public bool TorrentAutoResume { get; set; } = true;      // Reanudar descargas al arrancar
        public bool TorrentSaveCategories { get; set; } = true;   // Guardar en subcarpetas por categoría

        // Unique gamertag ID for this user/PC
        public string Gamertag { get; set; } = string.Empty;

        // Language settings
        public int LanguageIndex { get; set; } = 0;  // 0=English, 1=Español, 2=Català, 3=Galego, 4=Français, 5=Italiano

        // Theme settings
        public int ThemeIndex { get; set; } = 0;  // 0=Dark, 1=Light, 2=System Default

        // Auto-login on this device
        public bool AutoLoginThisDevice { get; set; } = true;

        // Dock settings
        public bool OcultarDockEnFullscreen { get; set; } = false;
        public bool DockEnabled { get; set; } = true;
        public bool DockEnTodasPantallas { get; set; } = true;
        /// <summary>
        /// Empty by default; it is stored independently of DockEnTodasPantallas and nothing here
        /// keeps the two consistent.
        /// </summary>
        public List<int> DockPantallasActivas { get; set; } = new();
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
        /// <summary>
        /// Colors are kept as text; nothing in this class checks that they are valid hex strings.
        /// </summary>
        public string DockIconBackgroundHex { get; set; } = "#0066CC";
        public string DockBackgroundHex { get; set; } = "#202020";
        public bool DockBackgroundTransparent { get; set; } = false;
        public CloseBehavior CloseBehavior { get; set; } = CloseBehavior.Ask;
    }

    public static class SettingsManager
    {
        /// <summary>
        /// Only the static constructor assigns this, so every reader shares the single instance
        /// loaded at first use.
        /// </summary>
        public static LauncherSettings Settings { get; private set; }

        /// <summary>
        /// Runs once, on first access to SettingsManager, so the file is read at that moment and
        /// not again for the process lifetime.
        /// </summary>
        static SettingsManager()
        {
            Settings = LauncherSettings.Load();
        }

        /// <summary>
        /// Writes the instance it is given without updating Settings, so saving a different object
        /// leaves Settings holding the older values until the next start.
        /// </summary>
        public static void Save(LauncherSettings settings)
        {
            LauncherSettings.Save(settings);
        }
    }
}
