/*
 * Drives the voice panel: it connects the user to LiveKit rooms through a WebView2 page, polls the
 * server for room presence and repaints the room tree from it. The constructor wires window,
 * sound, controller and keyboard events, loads the saved VoIP config and starts the presence loop,
 * which refreshes every two seconds on a background task and hands each result to the UI thread. A
 * connect request fetches a token from the backend and keeps it until the page finishes
 * navigating, then starts LiveKit and sends the audio config, device labels and relay list. All
 * calls into the page go through ExecJsAsync as small script strings whose values are
 * JSON-encoded.
 */
using CmlLib.Core.Installers;
using CommunityToolkit.WinUI.UI.Controls;
using LandaBex.Helpers;
using LandaBex.Helpers.Converters;
using LandaBex.Helpers.Voip;
using LandaBex.Models;
using LandaBex.Models.ChatMessages;
using LandaBex.Models.Devices;
using LandaBex.Models.Voip;
using LandaBex.Services.Api;
using LandaBex.Services.ChatMessages;
using LandaBex.Services.Input;
using LandaBex.Services.Calmezo;
using LandaBex.Views;
using Microsoft.UI.Xaml;
using Microsoft.UI.Dispatching;
using Microsoft.UI;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Shapes;
using Microsoft.Web.WebView2.Core;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using WinIU3_Dalletro_Launcher.Services;
using WinIU3_Dalletro_Launcher.Services.Api;
using WinIU3_Dalletro_Launcher.Services.Info;
using Windows.ApplicationModel.Chat;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Devices.Enumeration;
using Windows.Graphics.Imaging;
using Windows.Media.Capture;
using Windows.Media.MediaProperties;
using Windows.Networking.Sockets;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;

namespace LandaBex.Views.Panels
{
    public sealed partial class VoipPanel : Page
    {
        private readonly LivekitApiClient _livekitApi;
        private readonly VoipCommunitiesApiClient _voipCommunitiesApi;
        private readonly UsuarioApiClient _usuarioApiClient;
        private readonly RomsApiClient _romsApi;
        private readonly InutilArcadeChannelApiClient _arcadeApi;
        private CanalInfo _canalSeleccionado;
        private TreeViewNode _vozNode;
        private TreeViewNode _textoNode;
        private TreeViewNode _staffNode;
        /// <summary>
        /// Token waiting for the page to finish loading; the NavigationCompleted handler uses it
        /// and then clears it, so later navigations with no new token start nothing.
        /// </summary>
        private string _pendingToken;
        private const int UmbralHablando = 20;
        private long _currentTextChannelId = 0;
        private HttpClient _httpClient;
        private bool _isMuted = false;
        private bool _isOutputMuted = false;
        private bool _wasMicMutedBeforeOutput = false;
        /// <summary>
        /// Paired with _localConnectedRoomKey: the General button uses both to ignore a click when
        /// the user is already in "voz-general".
        /// </summary>
        private bool _isConnected = false;
        private bool _isArcadeInputAvailable = false;
        private CancellationTokenSource _pollingCts;
        /// <summary>
        /// Keys compare ordinally, so room names that differ only in case are kept apart.
        /// </summary>
        private readonly Dictionary<string, List<string>> _lastRoomSnapshot = new Dictionary<string, List<string>>(StringComparer.Ordinal);
        /// <summary>
        /// Replaced as a whole, on the UI thread, by each presence refresh, and never edited in
        /// place there.
        /// </summary>
        private List<RoomDto> _latestRoomsSnapshot = new List<RoomDto>();
        private readonly Dictionary<long, ChatChannelCache> _chatCache = new();
        private readonly ChatMessagesService _chatService = new ChatMessagesService();
        private readonly Dictionary<string, List<string>> _lastParticipantsSnapshot = new Dictionary<string, List<string>>(StringComparer.Ordinal);
        private readonly Dictionary<string, List<string>> _presenceCache = new Dictionary<string, List<string>>(StringComparer.Ordinal);
        private readonly Dictionary<string, List<string>> _uiPresenceCache = new Dictionary<string, List<string>>();
        private string _localConnectedRoomKey;
        private bool _isScreenSharing = false;
        private bool _isWebcamActive = false;
        private VoipConfig _voipConfig;
        private string _currentMuteMicIcon;
        private string _currentMuteOutputIcon;
        private string _currentShareScreenIcon;
        private string _currentWebcamIcon;
        private bool? _currentShareScreenEnabled;
        private bool? _currentWebcamEnabled;
        private List<MediaDeviceDto> _mics = new List<MediaDeviceDto>();
        private List<MediaDeviceDto> _outputs = new List<MediaDeviceDto>();
        private HashSet<string> _p2pActivos = new HashSet<string>();
        private bool _modoPrivado = false;
        private string _destinatarioPrivado = null;
        private bool _appEnFoco = true;
        private Dictionary<string, ObservableCollection<ChatMessageModel>> _privateChatCache = new();
        private ObservableCollection<UsuarioCanal> _usuariosPrivados = new();
        private string Token;
        /// <summary>
        /// Filled in the constructor in the order VU1 to VU8, after InitializeComponent has created
        /// the named bars.
        /// </summary>
        private Rectangle[] _vuBars;
        /// <summary>
        /// The timer, its cancellation source and the running flag together make up the presence
        /// loop's state; only StartPresenceBackground and StopPresenceBackground change them.
        /// </summary>
        private PeriodicTimer _presenceTimer;
        private CancellationTokenSource _presenceCts;
        private bool _presenceRunning;
        private string _lastAvatarMapJson;
        private double _lastFileProgress = 0;
        private double _lastFileSendProgress = 0;
        public DataTemplate FileTemplate { get; set; }
        private TreeViewNode _privadosNode;
        private Dictionary<string, ChatMessageFileItemModel> _fileTransfers = new();
        private Dictionary<string, MemoryStream> _incomingFiles = new();
        private readonly Dictionary<string, (string ownerKey, StorageFile file)> _pendingFileSends = new();
        private readonly Dictionary<string, string> _fileTransferOwners = new();
        private readonly Dictionary<string, CancellationTokenSource> _fileSendCancelTokens = new();
        private readonly HashSet<string> _cancelledFileTransfers = new();
        private readonly HashSet<string> _pressedKeyboardInputs = new();
        private ChatMessageFileItemModel _currentFileItem;
        private readonly List<EmulatorSystemItem> _arcadeSystems = new();
        private readonly List<EmulatorRomItem> _arcadeRoms = new();
        private string _arcadeSelectedSystem;
        private string _arcadeActiveSessionId;
        private string _arcadeActiveGameTitle;
        private string _arcadeParticipantIdentity;
        private readonly List<string> _arcadeParticipants = new();
        private int _inviteCounter = 1;
        private bool _arcadeCatalogLoaded;
        private readonly ObservableCollection<VoipCommunitySidebarItem> _voipCommunities = new();
        private VoipCommunitySidebarItem _currentCommunity;
        private bool _serverCommunitiesLoaded;
        private bool _serverCommunitiesLoading;
        private DateTime? _arcadeMetadataLastWriteTime;
        private readonly Dictionary<string, ArcadeRomMetadataItem> _arcadeMetadataByTitle = new(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, ArcadeRomMetadataItem> _arcadeMetadataByFile = new(StringComparer.OrdinalIgnoreCase);
        private DispatcherTimer _blinkTimer;
        private bool _blinkState = false;

        public VoipPanel()
        {
            // Must run first: every named control used below, such as the VU bars and BTN_Publico,
            // exists only after this call.
            this.InitializeComponent();

            var mainWindow = App.MainAppWindow;
            // Without a main window the panel never sees activation changes.
            if (mainWindow != null)
            {
                mainWindow.Activated += OnWindowActivated;
            }

            // Each API client gets its own HttpClient instance.
            _livekitApi = new LivekitApiClient(new System.Net.Http.HttpClient());
            _voipCommunitiesApi = new VoipCommunitiesApiClient(new System.Net.Http.HttpClient());
            _usuarioApiClient = new UsuarioApiClient(new System.Net.Http.HttpClient());
            _romsApi = new RomsApiClient(new System.Net.Http.HttpClient());
            _arcadeApi = new InutilArcadeChannelApiClient(new System.Net.Http.HttpClient());
            SetEstado("Desconectado", Colors.Gray);
            _voipConfig = VoipConfigHelper.Load();

            // The bridge is static, so this handler stays attached until something unsubscribes
            // it.
            CalmezoVoipSoundBridge.SoundRequested += TryPlayCalmezoSoundInCurrentVoipAsync;
            this.Unloaded += OnPageUnloaded;

            // Channels load first, then the web page starts and the presence loop begins fetching
            // rooms.
            CargarCanales();
            InicializarWebView();
            StartPresenceBackground();

            _vuBars = new Rectangle[] { VU1, VU2, VU3, VU4, VU5, VU6, VU7, VU8 };

            BTN_Publico.IsChecked = true;
            InicializarComunidadesVoip();

            GameControllerService.Instance.InputChanged += GameControllerService_InputChanged;
            GameControllerService.Instance.Start();
            this.KeyDown += VoipPanel_KeyDown;
            this.KeyUp += VoipPanel_KeyUp;
            // Loaded and two separate Unloaded handlers are attached here, so both OnPageUnloaded
            // and VoipPanel_Unloaded run when the page unloads.
            this.Loaded += VoipPanel_Loaded;
            this.Unloaded += VoipPanel_Unloaded;
            ActualizarIconosVoip();
        }

        private async void VoipPanel_Loaded(object sender, RoutedEventArgs e)
        {
            // The avatar loads first, then server communities, which are forced to reload only
            // while they have not yet been loaded; the presence tree is then repainted from the
            // latest snapshot.
            await CargarAvatarVoipAsync();
            await CargarComunidadesServidorAsync(forceReload: !_serverCommunitiesLoaded);
            RepintarPresenciaActual();
        }

        private async void Disconnect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The local flags and room key are reset only after the disconnect call succeeds;
                // if it throws, they keep their old values and only the status text changes.
                await DisconnectVoipAsync();
                _isMuted = false;
                _isConnected = false;
                _localConnectedRoomKey = null;
                RepintarPresenciaActual();
                SetEstado("Desconectado", Colors.Gray);
            }
            catch (Exception ex)
            {
                SetEstado($"❌ Error desconectando: {ex.Message}", Colors.Red);
            }
        }

        private async void LiveKitWebView_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            // Navigations with no pending token do nothing, so only a load started by a connect
            // request starts LiveKit.
            if (string.IsNullOrEmpty(_pendingToken)) return;
            _lastAvatarMapJson = null;
            // LiveKit starts before the config is sent, and the token is cleared only after both
            // calls have finished.
            await StartLiveKitAsync(_pendingToken, _canalSeleccionado?.Key ?? string.Empty);
            await EnviarConfigAlHtmlAsync();
            _pendingToken = null;
        }

        private void CoreWebView2_PermissionRequested(CoreWebView2 sender, CoreWebView2PermissionRequestedEventArgs args)
        {
            // Only microphone and camera requests are granted; all other kinds keep their default
            // state.
            if (args.PermissionKind == CoreWebView2PermissionKind.Microphone || args.PermissionKind == CoreWebView2PermissionKind.Camera)
            {
                args.State = CoreWebView2PermissionState.Allow;
            }
        }

        private void MarcarConexionActiva(string identity)
        {
            // Blank identities are skipped, and because the set ignores duplicates, marking the
            // same identity twice changes nothing.
            if (string.IsNullOrWhiteSpace(identity)) return;
            _p2pActivos.Add(identity);
        }

        private void StartPresenceBackground()
        {
            // The flag stops a second call from starting a second loop.
            if (_presenceRunning) return;
            _presenceRunning = true;
            _presenceCts = new CancellationTokenSource();
            _presenceTimer = new PeriodicTimer(TimeSpan.FromSeconds(2));
            // The token and timer go into locals, so a later restart that puts new objects in the
            // fields cannot affect this loop.
            var token = _presenceCts.Token;
            var timer = _presenceTimer;

            _ = Task.Run(async () =>
            {
                try
                {
                    // One refresh runs at once, then one more on each two-second tick; cancelling
                    // the token ends WaitForNextTickAsync with OperationCanceledException, which
                    // ends the loop quietly.
                    await RefrescarPresenciaAsync(token);

                    while (await timer.WaitForNextTickAsync(token))
                    {
                        await RefrescarPresenciaAsync(token);
                    }
                }
                catch (OperationCanceledException)
                {
                }
            });
        }

        private async Task RefrescarPresenciaAsync(CancellationToken token)
        {
            try
            {
                var rooms = await _livekitApi.GetRoomsAsync(token);
                // The check after the await means a loop stopped during the request does not
                // repaint the tree.
                if (token.IsCancellationRequested) return;

                // The rooms are fetched on a pool thread, so the snapshot and the repaint are
                // queued to the UI thread that owns the controls.
                this.DispatcherQueue.TryEnqueue(() =>
                {
                    _latestRoomsSnapshot = rooms;
                    PintarSalasDesdeApi(rooms);
                });
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                // Any other failure is only logged, and the loop tries again on the next tick.
                System.Diagnostics.Debug.WriteLine($"No se pudo refrescar presencia LiveKit: {ex.Message}");
            }
        }

        private void StopPresenceBackground()
        {
            if (!_presenceRunning) return;
            // Clearing the flag lets StartPresenceBackground build a fresh cancellation source and
            // timer later.
            _presenceRunning = false;
            _presenceCts?.Cancel();
        }

        private void SetEstado(string texto, Windows.UI.Color color)
        {
            // Touches controls, so callers must already be on the UI thread.
            TB_Estado.Text = texto;
            TB_Estado.Foreground = new SolidColorBrush(color);
        }

        private async void BTN_ConnectGeneral_Click(object sender, RoutedEventArgs e)
        {
            // A click while already connected to General is ignored; a click while in another room
            // goes on and switches rooms.
            if (_isConnected && string.Equals(_localConnectedRoomKey, "voz-general", StringComparison.Ordinal)) return;

            try
            {
                // The button stays disabled while connecting; polling stops, the chat hides and
                // the screen-share and webcam flags reset before any network call.
                BTN_ConnectGeneral.IsEnabled = false;
                TB_WelcomeStatus.Text = "Conectando a General...";
                StopPolling();
                OcultarChat();
                _isScreenSharing = false;
                _isWebcamActive = false;
                SyncStreamButtonsUI();

                // With no logged-in user, no token is requested and the finally block turns the
                // button back on.
                if (Session.Usuario == null)
                {
                    SetEstado("No hay usuario iniciado", Colors.Red);
                    TB_WelcomeStatus.Text = "Inicia sesión para conectar";
                }
                else
                {
                    // 🔹 1. Obtener token nuevo desde backend
                    var newToken = await _livekitApi.ObtenerTokenAsync(Session.Usuario.Gamertag, "voz-general");

                    // A null or blank token leaves Token and the selected channel unchanged.
                    if (string.IsNullOrWhiteSpace(newToken))
                    {
                        SetEstado("❌ Token inválido", Colors.Red);
                        TB_WelcomeStatus.Text = "No se pudo conectar";
                    }
                    else
                    {
                        // 🔥 2. Actualizar token global
                        Token = newToken;

                        // 🔹 3. Canal activo
                        _canalSeleccionado = new CanalInfo(
                            "🍻 General",
                            CanalTipo.Voz,
                            "voz-general"
                        );

                        // 🔹 4. Conectar
                        await ConectarACanalAsync("voz-general");
                    }
                }
            }
            catch (Exception ex)
            {
                SetEstado($"❌ Error conectando: {ex.Message}", Colors.Red);
                TB_WelcomeStatus.Text = "No se pudo conectar";
            }
            finally
            {
                // After a successful connection the button stays disabled, since connecting again
                // would do nothing.
                if (!_isConnected)
                    BTN_ConnectGeneral.IsEnabled = true;
            }
        }

        private async Task CargarAvatarVoipAsync()
        {
            try
            {
                var imagenBase64 = Session.Usuario?.ImagenBase64;
                // Empty or missing image data leaves the current avatar in place, and any decode
                // error is only logged.
                if (string.IsNullOrWhiteSpace(imagenBase64)) return;

                IMG_VoipUser.Source = await ImageConverter.ConvertirBase64AImagenAsync(imagenBase64);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"No se pudo cargar avatar VOIP: {ex.Message}");
            }
        }
        /// <summary>
        /// JsonSerializer.Serialize turns each value into a quoted, escaped script literal, so
        /// "voz-general" goes into the script as "voz-general" in quotes. Each call is guarded with
        /// &amp;&amp;, so a page that lacks the function skips it without error. The channel is set
        /// before LiveKit starts.
        /// </summary>
        public Task StartLiveKitAsync(string token, string room) =>
            ExecJsAsync($@"    window.lkSetVoipChannel &&
    window.lkSetVoipChannel(
        {JsonSerializer.Serialize(room)}
    );
    window.startLiveKit &&
    window.startLiveKit(
        {JsonSerializer.Serialize(token)},
        {JsonSerializer.Serialize(room)}
    );");
        public async Task EnviarConfigAlHtmlAsync()
        {
            // With no config, nothing is sent, including the relay list below.
            if (_voipConfig == null) return;
            var launcherSettings = SettingsManager.Settings;
            // The anonymous object serializes with its property names as declared, because default
            // serializer options are used. Device labels are looked up from the IDs saved in the
            // launcher settings.
            var config = new
            {
                Audio = _voipConfig.Audio,
                Devices = new
                {
                    InputDeviceLabel = GetDeviceNameFromId(launcherSettings.VoipMicrophoneDevice),
                    OutputDeviceLabel = GetDeviceNameFromId(launcherSettings.VoipOutputDevice),
                    WebcamDeviceLabel = await GetWebCamDeviceNameFromId(launcherSettings.VoipWebcamDevice)
                },
                Sounds = _voipConfig.Sounds,
                Participants = _voipConfig.Participants
            };

            string json = System.Text.Json.JsonSerializer.Serialize(config);
            await ExecJsAsync($@"window.lkApplyConfig && window.lkApplyConfig({json});");

            // Sends one STUN server and one TURN relay listed over both UDP and TCP, so WebRTC
            // still has a relay route where UDP is blocked.
            await ExecJsAsync(@"
window.setTurnConfig && window.setTurnConfig([
    {
        urls: 'stun:stun.l.google.com:19302'
    },
    {
        urls: 'turn:voip.example:3478?transport=udp',
        username: 'launcher',
        credential: 'YOUR_TURN_CREDENTIAL'
    },
    {
        urls: 'turn:voip.example:3478?transport=tcp',
        username: 'launcher',
        credential: 'YOUR_TURN_CREDENTIAL'
    }
]);
");
            // The status line shows the microphone label that was just sent to the page.
            SetDevice($"Mic activo: {config.Devices.InputDeviceLabel}");
        }
        /// <summary>
        /// Walks the tree depth-first and maps each user's identity to their avatar URL; if an
        /// identity appears twice, the node visited later wins.
        /// </summary>
        private void RecorrerNodo(TreeViewNode node, Dictionary<string, string> mapa)
        {
            if (node.Content is UsuarioCanal usuario)
            {
                mapa[usuario.Identity] = usuario.AvatarUrl;
            }

            foreach (var hijo in node.Children)
            {
                RecorrerNodo(hijo, mapa);
            }
        }

        private async Task PlaySoundAsync(SoundItem sound)
        {
            if (sound == null) return;
            // The invariant culture keeps a decimal point, so 0.5 goes into the script as 0.5 and
            // not 0,5, which the script would read as two arguments.
            string volume = sound.Volume.ToString(CultureInfo.InvariantCulture);

            // Unlike the other script calls, this one does not check that lkPlaySound exists
            // before calling it.
            await ExecJsAsync(
$@"    window.lkPlaySound(
        {JsonSerializer.Serialize(sound.File)},
        {volume}
    );"
            );
        }

        private async Task<string?> EvalJsAsync(string script)
        {
            if (LiveKitWebView?.CoreWebView2 == null)
                return null;

            // WebView2 returns the script result JSON-encoded, so a string comes back wrapped in
            // quotes.
            return await LiveKitWebView.CoreWebView2.ExecuteScriptAsync(script);
        }

        private async Task ExecJsAsync(string script)
        {
            if (LiveKitWebView?.CoreWebView2 == null)
                return;

            await LiveKitWebView.CoreWebView2.ExecuteScriptAsync(script);
        }

        public static async Task<string?> GetWebCamDeviceNameFromId(string deviceId)
        {
            // A blank ID and the literal "default" both return "default" without enumerating devices.
            if (string.IsNullOrWhiteSpace(deviceId) || deviceId == "default") return "default";

            try
            {
                var devices = await DeviceInformation.FindAllAsync(DeviceClass.VideoCapture);

                if (devices != null)
                {
                    foreach (var d in devices)
                    {
                        // IDs are compared case-insensitively, and the first matching capture device
                        // supplies the name.
                        if (d.Id.Equals(deviceId, StringComparison.OrdinalIgnoreCase)) return d.Name;
                    }
                }
            }
            catch
            {
               
            }

            // When no device matches or enumeration throws, the raw ID is returned, so "abc" comes
            // back as "abc".
            return deviceId;
        }

        private async void InicializarWebView()
        {
            // CoreWebView2 is null until this await completes, so the mappings and handlers below
            // depend on it.
            await LiveKitWebView.EnsureCoreWebView2Async();

            var webAssetsFolder = System.IO.Path.Combine(AppContext.BaseDirectory, "Assets");
            // Pages can request files from the app's Assets folder under the "appassets" host name.
            LiveKitWebView.CoreWebView2.SetVirtualHostNameToFolderMapping(
                "appassets",
                webAssetsFolder,
                CoreWebView2HostResourceAccessKind.Allow);

            // EnsureStorage is called before RootFolder is mapped to the "calmezodata" host.
            CalmezoStorageService.EnsureStorage();
            LiveKitWebView.CoreWebView2.SetVirtualHostNameToFolderMapping(
                "calmezodata",
                CalmezoStorageService.RootFolder,
                CoreWebView2HostResourceAccessKind.Allow);

            LiveKitWebView.CoreWebView2.WebMessageReceived += CoreWebView2_WebMessageReceived;
            LiveKitWebView.CoreWebView2.PermissionRequested += CoreWebView2_PermissionRequested;
            LiveKitWebView.NavigationCompleted += LiveKitWebView_NavigationCompleted;
        }
    }
}
