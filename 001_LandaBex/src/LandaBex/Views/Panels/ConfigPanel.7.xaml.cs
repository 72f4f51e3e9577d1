/*
 * Connects the settings page's controls to the handlers that respond to them. The class keeps a
 * private field for each control it uses, grouped by settings area. WireControlEvents subscribes
 * the fixed controls in one pass, and it often routes several controls, or several kinds of event,
 * into one shared handler. The Attach helpers do the same for controls that are passed in one at a
 * time. Nothing here removes a subscription, so each control must be wired only once, and only
 * after its field holds the control.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace LandaBex.Views.Panels
{
    public sealed partial class ConfigPanel : Page
    {
        /// <summary>
        /// A drive-selection dialog and its drive combo box, kept next to the page's main content
        /// grid; none of the three is subscribed to anything here.
        /// </summary>
        private ContentDialog DialogSelectDrive;
        private ComboBox CB_Drives;
        private Grid MainContentGrid;

        /// <summary>
        /// One panel per settings area; LB_Sections below is the list whose SelectionChanged is
        /// wired to LB_Sections_SelectionChanged.
        /// </summary>
        private StackPanel Panel_General;
        private StackPanel Panel_Pantallas;
        private StackPanel Panel_VistaInicial;
        private StackPanel Panel_Voip;
        private StackPanel Panel_Arcade;
        private StackPanel Panel_Mandos;
        private StackPanel Panel_Steam;
        private StackPanel Panel_Epic;
        private StackPanel Panel_PCGames;
        private StackPanel Panel_Torrent;
        private StackPanel Panel_Rendimiento;
        private StackPanel Panel_Perfil;
        private StackPanel Panel_InutilDock;

        /// <summary>
        /// Dock controls. The wired ones share OnDockSettingChanged, except the color picker and
        /// the color target combo box, which have their own handlers.
        /// </summary>
        private ToggleSwitch TS_DockEnabled;
        private CheckBox CB_DockBackgroundTransparent;
        private ColorPicker ColorPicker_DockColor;
        private ComboBox CB_ColorTarget;
        private ToggleSwitch TS_DockEnTodasPantallas;
        private ToggleSwitch TS_OcultarDockEnFullscreen;
        private ItemsControl IC_PantallasDock;
        private Slider SL_DockIconSize;
        private Slider SL_DockSpacing;
        private Slider SL_DockCornerRadius;
        private Slider SL_DockPadding;
        private ToggleSwitch TS_DockAutoHide;
        private Slider SL_DockAutoHideSegundos;
        private CheckBox CB_DockAutoSizeFondo;
        private Slider SL_DockFondoHeight;

        private TextBlock TxT_Info;
        private ToggleSwitch TS_AutoLoginThisDevice;
        private TextBox TB_Pais;
        private TextBox TB_Provincia;
        private TextBox TB_Ciudad;
        private TextBox TB_Telefono;
        private TextBox TB_Email;
        private TextBox TB_Nombre;
        private TextBox TB_Gamertag;
        private Image IMG_UserAvatar;

        private ComboBox CB_PerformanceGpuFanTarget;
        private TextBlock TB_PerformanceGpuTargetStatus;
        private ComboBox CB_PerformanceGpuFanMode;
        private ToggleSwitch TS_PerformanceGpuControls;
        private ToggleSwitch TS_PerformanceGameOptimization;
        private ToggleSwitch TS_PerformanceRunAsAdmin;
        private TextBlock TB_PerformanceAdminStatus;

        /// <summary>
        /// Torrent controls; TextDownloadFolder is a Button despite its name, and it runs the same
        /// BTN_SetDownloadFolder handler that AttachSetDownloadFolderButton gives to other buttons.
        /// </summary>
        private TextBox TB_MagnetNuevo;
        private TextBox TB_NombreTorrent;
        private Button BTN_CrearTorrent;
        private ListView LV_TorrentTasks;
        private TextBox TB_TorrentCreateFolder;
        private ToggleSwitch TS_TorrentSaveCategories;
        private ToggleSwitch TS_TorrentAutoResume;
        private TextBox TB_TorrentDownloadLimit;
        private Slider SL_TorrentMaxDownloads;
        private TextBlock TB_TorrentMaxDownloadsValue;
        private TextBox TB_TorrentDownloadFolder;
        private Button TextDownloadFolder;

        private StackPanel ScanProgressPanel;
        private ScrollViewer SV_PCGamesResults;
        private Button BTN_AddPCGames;
        private ItemsRepeater IR_PCGamesResults;
        private ProgressBar PB_ScanProgress;
        private TextBlock TB_ScanStatus;
        private Button BTN_BrowseManualGamesFolder;
        private Button BTN_ScanCarpet;
        private Button BTN_ScanPCGames;
        private TextBox TB_DefaultWebUrlPCGames;
        private ToggleSwitch TS_ManualGamesAutoScan;
        private ToggleSwitch TS_ManualGamesSmartDetect;
        private ComboBox CB_ManualGamesDetectionMode;
        private ListView LV_ManualGamesFolders;

        private ToggleSwitch TS_GamesEpicAutoScan;
        private TextBox TB_GamesEpicLauncherPath;
        private ToggleSwitch TS_GamesSteamAutoScan;
        private TextBox TB_GamesSteamPath;
        private TextBox TB_GamesSteamLibraryVdf;
        private Button BTN_GamesRefrescarSteamCache;
        private Button BTN_GamesBorrarSteamCache;
        private TextBox TB_EpicLauncherPath;
        private ToggleSwitch TS_EpicAutoScan;
        private StackPanel Panel_CustomDockGames;
        private ItemsRepeater IR_SteamGames;
        private ToggleSwitch TS_InutilDockCustom;
        private Button BTN_RefrescarSteamCache;
        private Button BTN_BorrarSteamCache;
        private TextBox TB_SteamLibraryVdf;
        private TextBox TB_SteamPath;
        private ToggleSwitch TS_SteamLoadOnStartup;

        /// <summary>
        /// Controller mapping controls; the profile image, both combo boxes and the refresh button
        /// are wired in WireControlEvents.
        /// </summary>
        private TextBlock TB_LastControllerInput;
        private ListView LV_ControllerMappings;
        private TextBlock TB_ControllerProfileName;
        private Image IMG_ControllerProfile;
        private ComboBox CB_ControllerSystems;
        private TextBlock TB_ControllerStatus;
        private ComboBox CB_ControllerDevices;
        private Button BTN_RefreshControllers;

        private Button BTN_ActualizarArcadeMetadata;
        private TextBlock TXT_ArcadeMetadataStatus;

        private Button BTN_ActualizarVoipHtml;
        private ToggleSwitch TS_AutoGain;
        private ToggleSwitch TS_NoiseSuppression;
        private Slider SL_OutputVolume;
        private Slider SL_MicSensitivity;
        private ComboBox CB_OutputWebCam;
        private ComboBox CB_OutputDevices;
        private ComboBox CB_MicrophoneDevices;

        private Grid PreviewSteamSurface;
        private Grid PreviewTorrentSurface;
        private Grid PreviewEpicSurface;
        private Grid PreviewCustomSurface;
        private TextBlock TB_HomePreviewSubtitle;
        private TextBlock TB_HomePreviewHero;
        private TextBlock TB_EpicPreviewMode;
        private TextBlock TB_ServersPreviewMode;
        private TextBlock TB_CustomUrlPreview;
        private TextBlock TB_EpicHeroMode;
        private TextBlock TB_HomePreviewPrimaryAction;
        private TextBlock TB_HomePreviewBadge;
        private TextBlock TB_HomePreviewTitle;
        private ComboBox CB_EpicFilterMode;
        private ToggleSwitch TS_ShowOnlyOnlineServers;
        private ComboBox CB_HomePagePreset;
        private TextBox TB_CustomHomePage;

        private ProgressBar PB_PanelThemeProgress;
        private TextBlock TB_PanelStatus;
        private StackPanel Panel_AlnoniaThemeTools;
        private TextBox TB_AlnoniaGamertag;
        private Button BTN_SendInutilTheme;
        private TextBlock TB_AlnoniaUiStatus;
        private Button BTN_AlnoniaPickAvatar;
        private Button BTN_AlnoniaUseSessionAvatar;
        private Image IMG_AlnoniaThemePreview;
        private TextBlock TB_AlnoniaGamertagPreview;
        private Image IMG_AlnoniaAvatarPreview;
        private Button BTN_PanelStartTelemetry;
        private Button BTN_PanelStopTelemetry;
        private Button BTN_PanelSendOnce;
        private Button BTN_PanelSendTheme;

        /// <summary>
        /// Controls for the touch-panel companion's top buttons, their children, monitor and sound
        /// selection, and launching.
        /// </summary>
        private ItemsRepeater IR_CalmezoPreviewTop;
        private ItemsRepeater IR_CalmezoPreviewChildren;
        private TextBox TB_CalmezoTopTitle;
        private ComboBox CB_CalmezoTopType;
        private TextBox TB_CalmezoTopIcon;
        private Button BTN_CalmezoPickTopIcon;
        private TextBox TB_CalmezoSourceFolder;
        private Button BTN_CalmezoPickSourceFolder;
        private ListView LV_CalmezoChildren;
        private Button BTN_CalmezoPickChildIcon;
        private TextBlock TB_CalmezoStatus;
        private ComboBox CB_CalmezoMonitor;
        private ListView LV_CalmezoTopButtons;
        private Button BTN_CalmezoAddTop;
        private Button BTN_CalmezoDeleteTop;
        private ComboBox CB_CalmezoSoundOutput;
        private ComboBox CB_CalmezoSoundMonitor;
        private ToggleSwitch TS_CalmezoSoundMonitor;
        private Button BTN_CalmezoLaunch;
        private Button BTN_CalmezoTouchMap;
        private Button BTN_CalmezoTabletSettings;
        private ToggleSwitch TS_CalmezoStart;

        private CheckBox CB_SidebarPerformance;
        private CheckBox CB_SidebarTV;
        private CheckBox CB_SidebarTorrent;
        private CheckBox CB_SidebarLuna;
        private CheckBox CB_SidebarSteam;
        private CheckBox CB_SidebarEmulator;
        private CheckBox CB_SidebarMinecraft;
        private CheckBox CB_SidebarServers;
        private CheckBox CB_SidebarEpic;
        private CheckBox CB_SidebarPCGames;

        private Button BTN_ClearCacheJuegos;
        private Button BTN_ClearCacheTorrents;
        private Button BTN_ClearCacheIconos;
        private ComboBox CB_CloseBehavior;
        private ToggleSwitch TS_StartWindowsEnabled;
        private ToggleSwitch TS_MiniminzarPlayGame;
        private ListBox LB_Sections;
        private Button BTN_Guardar;

        /// <summary>
        /// Every field it touches must already hold its control; a null field throws
        /// NullReferenceException at that line, and the subscriptions after it are skipped. Each +=
        /// adds another delegate, so a second call would run every handler twice per event.
        /// </summary>
        private void WireControlEvents()
        {
            // ToggleSwitch.Toggled, CheckBox Checked/Unchecked and Slider.ValueChanged all go to
            // OnDockSettingChanged, so that one method's parameters must accept the event args of
            // each of these events.
            TS_DockEnabled.Toggled += OnDockSettingChanged;
            // A CheckBox raises Checked and Unchecked as separate events, so both are subscribed
            // to catch clearing the box as well as ticking it. A ToggleSwitch raises Toggled in
            // both directions.
            CB_DockBackgroundTransparent.Checked += OnDockSettingChanged;
            CB_DockBackgroundTransparent.Unchecked += OnDockSettingChanged;
            // ColorChanged passes ColorChangedEventArgs, which carry the old and new color, so it
            // has a separate handler from the other dock settings.
            ColorPicker_DockColor.ColorChanged += OnDockColorChanged;
            CB_ColorTarget.SelectionChanged += CB_ColorTarget_SelectionChanged;
            TS_OcultarDockEnFullscreen.Toggled += OnDockSettingChanged;
            SL_DockIconSize.ValueChanged += OnDockSettingChanged;
            CB_DockAutoSizeFondo.Checked += OnDockSettingChanged;
            CB_DockAutoSizeFondo.Unchecked += OnDockSettingChanged;
            SL_DockFondoHeight.ValueChanged += OnDockSettingChanged;

            BTN_CrearTorrent.Click += BTN_CrearTorrent_Click;
            // Clicking this button uses the same handler as the buttons passed to
            // AttachSetDownloadFolderButton.
            TextDownloadFolder.Click += BTN_SetDownloadFolder;

            BTN_AddPCGames.Click += BTN_AddPCGames_Click;
            BTN_BrowseManualGamesFolder.Click += BTN_BrowseManualGamesFolder_Click;
            BTN_ScanCarpet.Click += BTN_ScanCarpet_Click;
            BTN_ScanPCGames.Click += BTN_ScanPCGames_Click;

            TS_GamesSteamAutoScan.Toggled += TS_SteamLoadOnStartup_Toggled;
            BTN_GamesRefrescarSteamCache.Click += BTN_RefrescarSteamCache_Click;
            BTN_GamesBorrarSteamCache.Click += BTN_BorrarSteamCache_Click;
            TS_InutilDockCustom.Toggled += TS_InutilDockCustom_Toggled;
            BTN_RefrescarSteamCache.Click += BTN_RefrescarSteamCache_Click;
            BTN_BorrarSteamCache.Click += BTN_BorrarSteamCache_Click;
            TS_SteamLoadOnStartup.Toggled += TS_SteamLoadOnStartup_Toggled;

            // ImageFailed fires when the image source cannot be loaded or decoded, which gives the
            // page a point to react to a missing controller profile picture.
            IMG_ControllerProfile.ImageFailed += IMG_ControllerProfile_ImageFailed;
            CB_ControllerSystems.SelectionChanged += CB_ControllerSystems_SelectionChanged;
            CB_ControllerDevices.SelectionChanged += CB_ControllerDevices_SelectionChanged;
            BTN_RefreshControllers.Click += BTN_RefreshControllers_Click;

            BTN_ActualizarArcadeMetadata.Click += BTN_ActualizarArcadeMetadata_Click;
            BTN_ActualizarVoipHtml.Click += BTN_ActualizarVoipHtml_Click;

            // A selection change, a toggle and a text edit all refresh the home-view preview
            // through VistaInicialPreview_Changed. With a TextChanged subscription, every
            // keystroke in TB_CustomHomePage triggers it.
            CB_EpicFilterMode.SelectionChanged += VistaInicialPreview_Changed;
            TS_ShowOnlyOnlineServers.Toggled += VistaInicialPreview_Changed;
            CB_HomePagePreset.SelectionChanged += VistaInicialPreview_Changed;
            TB_CustomHomePage.TextChanged += VistaInicialPreview_Changed;

            BTN_SendInutilTheme.Click += BTN_SendInutilTheme_Click;
            BTN_AlnoniaPickAvatar.Click += BTN_AlnoniaPickAvatar_Click;
            BTN_AlnoniaUseSessionAvatar.Click += BTN_AlnoniaUseSessionAvatar_Click;
            BTN_PanelStartTelemetry.Click += BTN_PanelStartTelemetry_Click;
            BTN_PanelStopTelemetry.Click += BTN_PanelStopTelemetry_Click;
            BTN_PanelSendOnce.Click += BTN_PanelSendOnce_Click;
            BTN_PanelSendTheme.Click += BTN_PanelSendTheme_Click;

            // Edits to the title, icon path and source folder text boxes share
            // CalmezoTopEditor_Changed, while the type combo box has its own handler.
            TB_CalmezoTopTitle.TextChanged += CalmezoTopEditor_Changed;
            CB_CalmezoTopType.SelectionChanged += CB_CalmezoTopType_SelectionChanged;
            TB_CalmezoTopIcon.TextChanged += CalmezoTopEditor_Changed;
            BTN_CalmezoPickTopIcon.Click += BTN_CalmezoPickTopIcon_Click;
            TB_CalmezoSourceFolder.TextChanged += CalmezoTopEditor_Changed;
            BTN_CalmezoPickSourceFolder.Click += BTN_CalmezoPickSourceFolder_Click;
            BTN_CalmezoPickChildIcon.Click += BTN_CalmezoPickChildIcon_Click;
            // Changing the selected top button in the list is handled separately from the editor
            // fields above it.
            LV_CalmezoTopButtons.SelectionChanged += LV_CalmezoTopButtons_SelectionChanged;
            BTN_CalmezoAddTop.Click += BTN_CalmezoAddTop_Click;
            BTN_CalmezoDeleteTop.Click += BTN_CalmezoDeleteTop_Click;
            BTN_CalmezoLaunch.Click += BTN_CalmezoLaunch_Click;
            BTN_CalmezoTouchMap.Click += BTN_CalmezoTouchMap_Click;
            BTN_CalmezoTabletSettings.Click += BTN_CalmezoTabletSettings_Click;

            BTN_ClearCacheJuegos.Click += BTN_ClearCacheJuegos_Click;
            BTN_ClearCacheTorrents.Click += BTN_ClearCacheTorrents_Click;
            BTN_ClearCacheIconos.Click += BTN_ClearCacheIconos_Click;
            // The start-with-Windows toggle is the only startup control wired here;
            // CB_CloseBehavior and TS_MiniminzarPlayGame get no subscription in this method.
            TS_StartWindowsEnabled.Toggled += OnStartWindowsChanged;
            LB_Sections.SelectionChanged += LB_Sections_SelectionChanged;
            BTN_Guardar.Click += BTN_Guardar_Click;
        }

        /// <summary>
        /// Gives the passed button the avatar-change click handler. The button arrives as that
        /// handler's sender, which lets one handler serve any number of buttons.
        /// </summary>
        private void AttachChangeAvatarButton(Button button)
        {
            button.Click += BTN_CambiarAvatar_Click;
        }

        /// <summary>
        /// Each call adds one subscription; attaching the same button twice makes one click run
        /// BTN_AñadirTorrentDesdeLista_Click twice.
        /// </summary>
        private void AttachAddTorrentFromListButton(Button button)
        {
            button.Click += BTN_AñadirTorrentDesdeLista_Click;
        }

        /// <summary>
        /// Wires a retry button; the handler can tell which button was clicked only from the
        /// sender.
        /// </summary>
        private void AttachRetryTorrentButton(Button button)
        {
            button.Click += BTN_ReintentarTorrent_Click;
        }

        /// <summary>
        /// Shares BTN_SetDownloadFolder with the fixed TextDownloadFolder button, so both kinds of
        /// button trigger the same folder-setting logic.
        /// </summary>
        private void AttachSetDownloadFolderButton(Button button)
        {
            button.Click += BTN_SetDownloadFolder;
        }

        /// <summary>
        /// Subscribes both Checked and Unchecked to one handler, so ticking or clearing a game's
        /// box both reach PCGameItemSelectionChanged.
        /// </summary>
        private void AttachPCGameItemCheckBox(CheckBox checkBox)
        {
            checkBox.Checked += PCGameItemSelectionChanged;
            checkBox.Unchecked += PCGameItemSelectionChanged;
        }

        /// <summary>
        /// Connects a folder's auto-scan toggle; Toggled fires for both on and off, so the handler
        /// has to read IsOn to tell which.
        /// </summary>
        private void AttachManualGamesFolderAutoScanToggle(ToggleSwitch toggle)
        {
            toggle.Toggled += ManualGamesFolderAutoScan_Toggled;
        }

        /// <summary>
        /// Wires an open-folder button to BTN_OpenManualGamesFolder_Click; the folder it refers to
        /// has to be found through the sender.
        /// </summary>
        private void AttachOpenManualGamesFolderButton(Button button)
        {
            button.Click += BTN_OpenManualGamesFolder_Click;
        }

        /// <summary>
        /// Wires a remove-folder button; as with the other helpers, repeated calls on one button
        /// stack up duplicate handlers.
        /// </summary>
        private void AttachRemoveManualGamesFolderButton(Button button)
        {
            button.Click += BTN_RemoveManualGamesFolder_Click;
        }

        /// <summary>
        /// Controller-input and keyboard-input capture use separate helpers and separate handlers,
        /// one per input kind.
        /// </summary>
        private void AttachCaptureControllerInputButton(Button button)
        {
            button.Click += BTN_CaptureControllerInput_Click;
        }

        /// <summary>
        /// Connects a keyboard-capture button to BTN_CaptureKeyboardInput_Click.
        /// </summary>
        private void AttachCaptureKeyboardInputButton(Button button)
        {
            button.Click += BTN_CaptureKeyboardInput_Click;
        }
    }
}
