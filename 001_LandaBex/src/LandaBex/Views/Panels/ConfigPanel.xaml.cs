/*
 * Builds the launcher's settings page: on construction it selects the profile section, loads saved
 * preferences and copies them into the controls, then starts loading the user profile and the
 * online news text without awaiting either, and prepares the voice, controller, arcade, dock and
 * monitor parts. Picking an entry in the section list shows the matching panel and collapses every
 * other one. ApplySettingsToUI fills the controls section by section and sets a flag once the dock
 * controls hold their saved values. The GPU fan target list comes from the performance monitor
 * service and falls back through several matching rules to pick the saved target.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Tasks;
using LandaBex.Helpers;
using LandaBex.Models;
using LandaBex.Models.Calmezo;
using LandaBex.Services.Calmezo;
using LandaBex.Services.Monitors;
using LandaBex.Services.Performance;
using InutilPanel;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using MonoTorrent;
using MonoTorrent.Client;
using Windows.Storage;

namespace LandaBex.Views.Panels
{
    public sealed partial class ConfigPanel
    {
        /// <summary>
        /// Page state shared by the section handlers; the collections are meant for binding, and
        /// _torrentTasks is attached to the task list in ApplySettingsToUI.
        /// </summary>
        private List<PCGameDetected> _detectedPCGames = new();
        private readonly ObservableCollection<ManualGameFolderItem> _manualGameFolders = new();
        private string? _avatarBase64 = null;
        /// <summary>
        /// Stays false until ApplySettingsToUI has filled every dock control, and never turns true
        /// when no settings object is available.
        /// </summary>
        private bool _dockPanelIsLoaded = false;
        private ObservableCollection<TorrentGenerationItem> _torrentTasks = new();
        private ObservableCollection<ControllerMappingRow> _controllerMappingRows = new();
        private readonly ObservableCollection<CalmezoTopButtonSetting> _calmezoButtons = new();
        private readonly ObservableCollection<CalmezoTopButtonViewModel> _calmezoPreviewTop = new();
        private ControllerMappingRow? _capturingControllerMapping;
        private ControllerMappingRow? _capturingKeyboardMapping;
        private bool _updatingControllerSelection;
        private bool _loadingCalmezoEditor;
        private Views.Calmezo.CalmezoPanelWindow? _calmezoWindow;
        private const string ArcadeMetadataUrl = "https://arcade.gameservers.example/files/arcade-rom-metadata.json";
        /// <summary>
        /// Service instances live as long as this panel; _performanceMonitor supplies the GPU fan
        /// targets listed below.
        /// </summary>
        private readonly MonitorsService _monitorsService = new();
        private readonly TouchMappingService _touchMappingService = new();
        private readonly CalmezoService _calmezoService = new();
        private readonly PerformanceMonitorService _performanceMonitor = new();
        private readonly InutilPanelManager _panelManager = new();
        private LauncherSettings _settings;
        private string _originalNombre;
        private string _originalEmail;
        private string _originalGamertag;
        private string _originalTelefono;
        private string _originalCiudad;
        private string _originalProvincia;
        private string _originalPais;
        private string _originalAvatarBase64;
        private static readonly global::System.Uri DefaultControllerImageUri = new global::System.Uri("ms-appx:///Assets/arcade.png");
        private static readonly byte[] InutilThemeGamertagXorKey = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        private static readonly string AlnoniaAssetsFolder = global::System.IO.Path.Combine(AppContext.BaseDirectory, "InutilPanel", "Assets");
        private static readonly string AlnoniaUiPath = global::System.IO.Path.Combine(AlnoniaAssetsFolder, "theme_inutil.ui");
        private static readonly string AlnoniaBackgroundPath = global::System.IO.Path.Combine(AlnoniaAssetsFolder, "theme_inutil_background.png");
        private static readonly string AlnoniaAvatarPath = global::System.IO.Path.Combine(AlnoniaAssetsFolder, "theme_inutil_avatar_100x100.jpg");
        private const string SmartMonitorCompiledThemeFileName = "img.dat";
        // Un caracter por byte de InutilThemeGamertagXorKey.
        private const int InutilThemeGamertagLength = 18;
        // Posicion del gamertag en theme_inutil.ui; el formato .ui no esta documentado (ver GenerateInutilThemePackageAsync).
        private const int InutilThemeGamertagOffset = 0;

        public ConfigPanel()
        {
            InitializeComponent();
            // Opens on the profile section; if no item carries the tag "Perfil", FirstOrDefault
            // yields null and no item is selected.
            LB_Sections.SelectedItem = LB_Sections.Items
            .OfType<ListBoxItem>()
            .FirstOrDefault(i => (string?)i.Tag == "Perfil");
            // Set before the saved settings are applied, so the selection by saved value in
            // ApplySettingsToUI comes after this default.
            CB_CloseBehavior.SelectedIndex = 2;
            // ApplySettingsToUI reads SettingsManager.Settings rather than this field.
            _settings = LauncherSettings.Load();
            // Must run before CargarDispositivosVoip, because it stores the saved device names in
            // the combo boxes' Tag for the device lists that are filled afterwards.
            ApplySettingsToUI();
            UpdateSteamPathState();
            // Both calls are started without awaiting, so the constructor returns first and the
            // panel fills in later; CargarInfoOnlineAsync catches its own errors.
            _ = CargarPerfilUsuarioAsync();
            _ = CargarInfoOnlineAsync();
            CargarDispositivosVoip();
            InicializarMandos();
            CargarEstadoArcadeMetadata();
            InicializarCalmezoPanel();
            InicializarSmartMonitorPanel();
            Unloaded += ConfigPanel_Unloaded;
        }

        /// <summary>
        /// Downloads a short text and shows it trimmed; because the await resumes on the UI thread
        /// that called it, TxT_Info can be set directly after it.
        /// </summary>
        public async Task CargarInfoOnlineAsync()
        {
            try
            {
                // A new client is created per call and disposed when the method ends; a reply
                // slower than 10 seconds throws, and that error's message ends up in TxT_Info.
                using var client = new System.Net.Http.HttpClient();
                client.Timeout = TimeSpan.FromSeconds(10);

                var url = "https://launcher-news.example/files/LattestInfo.txt";
                var contenido = await client.GetStringAsync(url);

                TxT_Info.Text = contenido.Trim();
            }
            catch (Exception ex)
            {
                // Any failure (network, timeout, HTTP error status) leaves the news box with an
                // error line instead of stale text.
                TxT_Info.Text = $"No se pudo cargar la información ({ex.Message})";
            }
        }

        void LB_Sections_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection, or an item whose Tag is not a string, leaves the current panel
            // as it is.
            if (LB_Sections.SelectedItem is ListBoxItem item &&
                item.Tag is string tag)
            {
                ShowSection(tag);
            }
        }

        /// <summary>
        /// Compares the tag exactly, case included: at most one panel ends up visible, and an
        /// unknown tag collapses all of them.
        /// </summary>
        private void ShowSection(string tag)
        {
            Panel_VistaInicial.Visibility = tag == "Vista Inicial" ? Visibility.Visible : Visibility.Collapsed;
            Panel_General.Visibility = tag == "General" ? Visibility.Visible : Visibility.Collapsed;
            Panel_Rendimiento.Visibility = tag == "Rendimiento" ? Visibility.Visible : Visibility.Collapsed;
            Panel_Pantallas.Visibility = tag == "Pantallas" ? Visibility.Visible : Visibility.Collapsed;
            Panel_Voip.Visibility = tag == "Voip" ? Visibility.Visible : Visibility.Collapsed;
            Panel_Arcade.Visibility = tag == "Arcade" ? Visibility.Visible : Visibility.Collapsed;
            Panel_Mandos.Visibility = tag == "Mandos" ? Visibility.Visible : Visibility.Collapsed;
            Panel_Steam.Visibility = tag == "Steam" ? Visibility.Visible : Visibility.Collapsed;
            Panel_Epic.Visibility = tag == "Epic" ? Visibility.Visible : Visibility.Collapsed;
            Panel_PCGames.Visibility = tag == "PCGames" ? Visibility.Visible : Visibility.Collapsed;
            Panel_Torrent.Visibility = tag == "Torrent" ? Visibility.Visible : Visibility.Collapsed;
            Panel_Perfil.Visibility = tag == "Perfil" ? Visibility.Visible : Visibility.Collapsed;
            Panel_InutilDock.Visibility = tag == "InutilDock" ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ApplySettingsToUI()
        {
            LauncherSettings settings = SettingsManager.Settings;
            // With no settings the controls keep their designer defaults and _dockPanelIsLoaded
            // stays false.
            if (settings == null)
            {
                return;
            }

            TS_StartWindowsEnabled.IsOn = settings.StartWithWindows;

            SelectComboBoxByTag(CB_HomePagePreset, settings.HomePageMode);
            TB_CustomHomePage.Text = settings.CustomHomePageUrl;

            SelectComboBoxByTag(CB_EpicFilterMode, settings.EpicFilterMode);

            TS_ShowOnlyOnlineServers.IsOn = settings.ShowOnlyActiveServers;

            UpdateVistaInicialPreview();
            TB_SteamPath.Text = settings.SteamPath;
            TB_SteamLibraryVdf.Text = settings.SteamLibraryVdf;
            TS_SteamLoadOnStartup.IsOn = settings.SteamLoadOnStartup;

            // The games section repeats the store path, library and auto-scan controls, so both
            // copies are filled from the same settings values.
            TS_GamesSteamAutoScan.IsOn = settings.SteamLoadOnStartup;
            TB_GamesSteamPath.Text = settings.SteamPath;
            TB_GamesSteamLibraryVdf.Text = settings.SteamLibraryVdf;

            TS_InutilDockCustom.IsOn = settings.InutilDockCustomEnabled;
            Panel_CustomDockGames.Visibility = settings.InutilDockCustomEnabled
                ? Visibility.Visible
                : Visibility.Collapsed;

            LoadSteamGamesList();

            SL_MicSensitivity.Value = settings.VoipMicSensitivity;
            SL_OutputVolume.Value = settings.VoipOutputVolume;
            TS_NoiseSuppression.IsOn = settings.VoipNoiseSuppression;
            TS_AutoGain.IsOn = settings.VoipAutoGain;
            // Only the saved device identifiers are stored here; the device lists are loaded later
            // by CargarDispositivosVoip.
            CB_MicrophoneDevices.Tag = settings.VoipMicrophoneDevice;
            CB_OutputDevices.Tag = settings.VoipOutputDevice;
            CB_OutputWebCam.Tag = settings.VoipWebcamDevice;

            CargarMapeosMandos();
            RefrescarMandosUI();

            TB_EpicLauncherPath.Text = settings.EpicLauncherPath;
            TS_EpicAutoScan.IsOn = settings.EpicAutoScan;

            TS_GamesEpicAutoScan.IsOn = settings.EpicAutoScan;
            TB_GamesEpicLauncherPath.Text = settings.EpicLauncherPath;
            TB_DefaultWebUrlPCGames.Text = settings.UrlWebDefaultSiteGames;

            LoadManualGameFolders(settings);
            CB_ManualGamesDetectionMode.SelectedIndex = settings.ManualGamesDetectionModeIndex;
            TS_ManualGamesSmartDetect.IsOn = settings.ManualGamesSmartDetect;
            TS_ManualGamesAutoScan.IsOn = settings.ManualGamesAutoScanOnStartup;
            LoadPendingDetectedPCGames();

            CB_SidebarServers.IsChecked = settings.SidebarServers;
            CB_SidebarMinecraft.IsChecked = settings.SidebarMinecraft;
            // Three saved flags collapse into one checkbox: for example SidebarSteam false and
            // SidebarEpic true still checks CB_SidebarSteam, while the two other boxes are always
            // shown unchecked.
            CB_SidebarSteam.IsChecked = settings.SidebarSteam || settings.SidebarEpic || settings.SidebarPCGames;
            CB_SidebarEpic.IsChecked = false;
            CB_SidebarLuna.IsChecked = settings.SidebarLuna;
            CB_SidebarPCGames.IsChecked = false;
            CB_SidebarTorrent.IsChecked = settings.SidebarTorrent;
            CB_SidebarTV.IsChecked = settings.SidebarTV;
            // The saved close behavior is matched through its ToString text against the item tags.
            SelectComboBoxByTag(CB_CloseBehavior, settings.CloseBehavior.ToString());
            CB_SidebarEmulator.IsChecked = settings.SidebarEmulator;
            CB_SidebarPerformance.IsChecked = settings.SidebarPerformance;
            TS_PerformanceRunAsAdmin.IsOn = settings.PerformanceRunAsAdministrator;
            TS_PerformanceGameOptimization.IsOn = settings.PerformanceGameOptimizationEnabled;
            TS_PerformanceGpuControls.IsOn = settings.PerformanceGpuControlsEnabled;
            SelectComboBoxByTag(CB_PerformanceGpuFanMode, NormalizeGpuFanMode(settings.PerformanceGpuFanMode));
            TB_PerformanceAdminStatus.Text = BuildRunAsAdminStatusText(settings.PerformanceRunAsAdministrator);
            LoadPerformanceGpuFanTargets(settings);
            ApplyCalmezoSettingsToUI(settings);

            TB_TorrentDownloadFolder.Text = settings.TorrentDownloadFolder;
            TB_TorrentCreateFolder.Text = settings.TorrentCreateFolder;
            SL_TorrentMaxDownloads.Value = settings.TorrentMaxDownloads;
            TB_TorrentDownloadLimit.Text = settings.TorrentDownloadLimitKbps.ToString();
            TS_TorrentAutoResume.IsOn = settings.TorrentAutoResume;
            TS_TorrentSaveCategories.IsOn = settings.TorrentSaveCategories;
            LV_TorrentTasks.ItemsSource = _torrentTasks;

            // A blank folder leaves TorrentPaths.DownloadsRoot unchanged instead of clearing it.
            if (!string.IsNullOrWhiteSpace(settings.TorrentDownloadFolder))
            {
                TorrentPaths.DownloadsRoot = settings.TorrentDownloadFolder;
            }

            TS_DockEnabled.IsOn = settings.DockEnabled;
            TS_DockEnTodasPantallas.IsOn = settings.DockEnTodasPantallas;

            SL_DockIconSize.Value = settings.DockIconWidth;
            SL_DockSpacing.Value = settings.DockIconSpacing;
            SL_DockCornerRadius.Value = settings.DockIconCornerRadius;
            SL_DockPadding.Value = settings.DockIconPadding;

            TS_DockAutoHide.IsOn = settings.DockAutoHide;
            SL_DockAutoHideSegundos.Value = settings.DockAutoHideSegundos;

            // The picker shows one of two saved colors depending on the target chosen at load
            // time; with no item selected tagColor is null and the dock background color is used.
            var tagColor = (CB_ColorTarget.SelectedItem as ComboBoxItem)?.Tag?.ToString();

            if (tagColor == "iconos")
            {
                ColorPicker_DockColor.Color = ColorHelper.FromHex(settings.DockIconBackgroundHex);
            }
            else
            {
                ColorPicker_DockColor.Color = ColorHelper.FromHex(settings.DockBackgroundHex);
            }
            SelectComboBoxByTag(CB_ColorTarget, settings.DockApplyColorTo ?? "fondo");

            CB_DockBackgroundTransparent.IsChecked = settings.DockBackgroundTransparent;
            CB_DockAutoSizeFondo.IsChecked = settings.DockFondoAutoSize;
            SL_DockFondoHeight.Value = settings.DockFondoHeight;
            // The manual height slider is usable only when automatic background sizing is off.
            SL_DockFondoHeight.IsEnabled = !settings.DockFondoAutoSize;
            TS_OcultarDockEnFullscreen.IsOn = settings.OcultarDockEnFullscreen;

            // Set last so it becomes true only after every dock control holds its saved value.
            _dockPanelIsLoaded = true;
        }

        private void LoadPerformanceGpuFanTargets(LauncherSettings settings)
        {
            try
            {
                var targets = _performanceMonitor.GetGpuFanTargets();
                CB_PerformanceGpuFanTarget.ItemsSource = targets;

                // Picks the target in four steps: same index and (automatic or same name ignoring
                // case), then any name containing the saved name, then the automatic entry, then
                // the first entry. Example: saved index 2 and name "A" with targets [Auto at -1,
                // "Card A" at 0] fails step one, then step two picks "Card A".
                var selected =
                    targets.FirstOrDefault(x => x.Index == settings.PerformanceGpuFanTargetIndex &&
                        (x.IsAutomatic || string.Equals(x.Name, settings.PerformanceGpuFanTargetName, StringComparison.OrdinalIgnoreCase))) ??
                    targets.FirstOrDefault(x => !string.IsNullOrWhiteSpace(settings.PerformanceGpuFanTargetName) &&
                        x.Name.Contains(settings.PerformanceGpuFanTargetName, StringComparison.OrdinalIgnoreCase)) ??
                    targets.FirstOrDefault(x => x.IsAutomatic) ??
                    targets.FirstOrDefault();

                CB_PerformanceGpuFanTarget.SelectedItem = selected;
                // When the list is empty selected is null, the comparison with true fails, and the
                // manual message is shown with an empty device name.
                TB_PerformanceGpuTargetStatus.Text = selected?.IsAutomatic == true
                    ? "Auto aplica sobre todas las GPU NVIDIA detectadas."
                    : "El launcher aplicara driver/manual/curva sobre " + selected?.DisplayName + ".";
            }
            catch (Exception ex)
            {
                // On any detection error the list is replaced with a single automatic entry (index
                // -1, empty name) and the error text is shown.
                CB_PerformanceGpuFanTarget.ItemsSource = new List<GpuFanTargetOption>
                {
                    new()
                    {
                        Index = -1,
                        Name = string.Empty,
                        DisplayName = "Auto / todas las GPU NVIDIA",
                        IsAutomatic = true
                    }
                };
                CB_PerformanceGpuFanTarget.SelectedIndex = 0;
                TB_PerformanceGpuTargetStatus.Text = "No se pudieron detectar GPU NVIDIA: " + ex.Message;
            }
        }

        private async Task MostrarOk(string msg)
        {
            var d = new ContentDialog
            {
                Title = "Éxito",
                Content = msg,
                CloseButtonText = "Cerrar",
                XamlRoot = this.XamlRoot
            };
            await d.ShowAsync();
        }

        private sealed class CalmezoMonitorOption
        {
            public string DeviceName { get; init; } = string.Empty;
            public string DisplayName { get; init; } = string.Empty;
            public string Name { get; init; } = string.Empty;
            public global::Windows.Graphics.RectInt32 Bounds { get; init; }
            public global::Windows.Graphics.RectInt32 WorkArea { get; init; }
            public int PhysicalWidth { get; init; }
            public int PhysicalHeight { get; init; }
            public uint DpiX { get; init; }
            public uint DpiY { get; init; }
        }

        private sealed class ControllerMappingRow : global::System.ComponentModel.INotifyPropertyChanged
        {
            private static readonly global::Microsoft.UI.Xaml.Media.SolidColorBrush TransparentBrush = new global::Microsoft.UI.Xaml.Media.SolidColorBrush(global::Microsoft.UI.Colors.Transparent);
            private static readonly global::Microsoft.UI.Xaml.Media.SolidColorBrush HighlightBrushValue = new global::Microsoft.UI.Xaml.Media.SolidColorBrush(global::Microsoft.UI.ColorHelper.FromArgb(70, 61, 106, 232));
            private static readonly global::Microsoft.UI.Xaml.Media.SolidColorBrush HighlightBorderBrushValue = new global::Microsoft.UI.Xaml.Media.SolidColorBrush(global::Microsoft.UI.ColorHelper.FromArgb(255, 126, 200, 255));

            private string _keyboardInputCode = string.Empty;
            private string _keyboardDisplay = "-";
            private string _controllerInputCode = string.Empty;
            private string _controllerInputDisplay = "-";
            private bool _isHighlighted;
            private bool _isCapturingKeyboard;
            private bool _isCapturingController;

            public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            public string SystemId { get; set; } = "generic";
            public string ActionId { get; set; } = string.Empty;
            public string Label { get; set; } = string.Empty;

            public string KeyboardInputCode
            {
                get => _keyboardInputCode;
                set
                {
                    if (_keyboardInputCode == value) return;
                    _keyboardInputCode = value;
                    OnPropertyChanged(nameof(KeyboardInputCode));
                }
            }

            public string KeyboardDisplay
            {
                get => string.IsNullOrWhiteSpace(_keyboardDisplay) ? "-" : _keyboardDisplay;
                set
                {
                    string display = string.IsNullOrWhiteSpace(value) ? "-" : value;
                    if (_keyboardDisplay == display) return;
                    _keyboardDisplay = display;
                    OnPropertyChanged(nameof(KeyboardDisplay));
                }
            }

            public string ControllerInputCode
            {
                get => _controllerInputCode;
                set
                {
                    if (_controllerInputCode == value) return;
                    _controllerInputCode = value;
                    OnPropertyChanged(nameof(ControllerInputCode));
                }
            }

            public string ControllerInputDisplay
            {
                get => string.IsNullOrWhiteSpace(_controllerInputDisplay) ? "-" : _controllerInputDisplay;
                set
                {
                    string display = string.IsNullOrWhiteSpace(value) ? "-" : value;
                    if (_controllerInputDisplay == display) return;
                    _controllerInputDisplay = display;
                    OnPropertyChanged(nameof(ControllerInputDisplay));
                }
            }

            public bool IsHighlighted
            {
                get => _isHighlighted;
                set
                {
                    if (_isHighlighted == value) return;
                    _isHighlighted = value;
                    OnPropertyChanged(nameof(IsHighlighted));
                    OnPropertyChanged(nameof(HighlightBrush));
                    OnPropertyChanged(nameof(HighlightBorderBrush));
                }
            }

            public bool IsCapturingKeyboard
            {
                get => _isCapturingKeyboard;
                set
                {
                    if (_isCapturingKeyboard == value) return;
                    _isCapturingKeyboard = value;
                    OnPropertyChanged(nameof(IsCapturingKeyboard));
                    OnPropertyChanged(nameof(CaptureKeyboardButtonText));
                }
            }

            public bool IsCapturingController
            {
                get => _isCapturingController;
                set
                {
                    if (_isCapturingController == value) return;
                    _isCapturingController = value;
                    OnPropertyChanged(nameof(IsCapturingController));
                    OnPropertyChanged(nameof(CaptureControllerButtonText));
                }
            }

            public string CaptureKeyboardButtonText => IsCapturingKeyboard ? "Pulsa..." : "Cambiar";

            public string CaptureControllerButtonText => IsCapturingController ? "Pulsa..." : "Asignar";

            public global::Microsoft.UI.Xaml.Media.SolidColorBrush HighlightBrush => IsHighlighted ? HighlightBrushValue : TransparentBrush;

            public global::Microsoft.UI.Xaml.Media.SolidColorBrush HighlightBorderBrush => IsHighlighted ? HighlightBorderBrushValue : TransparentBrush;

            private void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
