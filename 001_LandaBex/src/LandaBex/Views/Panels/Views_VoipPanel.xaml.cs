/*
 * Runs a voice, chat and file-sharing panel whose calls happen inside a WebView2 page loaded from
 * the app's Assets/Voip folder, with C# steering that page through injected script and reacting to
 * the JSON messages it posts back. CoreWebView2_WebMessageReceived is the hub: it switches on the
 * message's action to update connection flags and buttons, store chosen devices in settings, track
 * file sends and receipts, and open or close YouTube embeds inside chat messages. File transfers
 * are tracked in several dictionaries keyed by the same file key, and progress updates rewrite the
 * matching message in the per-channel chat cache and, for the selected channel, in the visible
 * message lists. The constructor starts the WebView setup and a five-second presence poll without
 * waiting for either. A connection starts only after navigation completes while a token is waiting
 * in _pendingToken, and the config is pushed only after LiveKit has been started.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.UI;
using LandaBex.Helpers.Voip;
using LandaBex.Models.ChatMessages;
using LandaBex.Models.Voip;
using LandaBex.Services.Api;
using LandaBex.Services.ChatMessages;
using LandaBex.Services.Downloads;
using LandaBex.Services.Http;
using LandaBex.Services.SettingsService;
using LandaBex.Services.Voip;
using Microsoft.UI;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Shapes;
using Microsoft.Web.WebView2.Core;
using Windows.UI.Core;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.UI.WindowsAndMessaging;
using WinRT.Interop;
using Path = System.IO.Path;
using Colors = Microsoft.UI.Colors;

namespace LandaBex.Views.Panels;

public sealed partial class VoipPanel : Page
{
    /// <summary>
    /// Created once in the constructor with its own HttpClient; the presence loop calls it every
    /// tick to fetch the current rooms.
    /// </summary>
    private readonly LivekitApiClient _livekitApi;
    /// <summary>
    /// Updated from the page's "mic" messages and read by ActualizarNivelVolumen, which darkens
    /// every meter bar while it is true.
    /// </summary>
    private bool _isMuted = false;
    private bool _isOutputMuted = false;
    private CanalInfo _canalSeleccionado;
    private bool _wasMicMutedBeforeOutput = false;
    /// <summary>
    /// Keys compare by ordinal, so two identities that differ only in case are kept as separate
    /// entries.
    /// </summary>
    private readonly Dictionary<string, List<string>> _lastRoomSnapshot =
    new Dictionary<string, List<string>>(StringComparer.Ordinal);

    /// <summary>
    /// Chat history keyed by channel id; each entry holds a Messages dictionary keyed by message id
    /// plus LastMessageId. The YouTube handlers search every channel in it for a message id, and
    /// sends and progress updates write into it.
    /// </summary>
    private readonly Dictionary<long, ChatChannelCache> _chatCache = new();
    private TreeViewNode _vozNode;
    private TreeViewNode _textoNode;
    private TreeViewNode _staffNode;
    private readonly ChatMessagesService _chatService = new ChatMessagesService();

    /// <summary>
    /// Consumed by LiveKitWebView_NavigationCompleted: a null or empty value makes that handler do
    /// nothing, and it is cleared after LiveKit starts so a later navigation does not reconnect.
    /// </summary>
    private string _pendingToken;
    /// <summary>
    /// Set true by the "connected" message and false by "disconnected"; while false the VU meter
    /// stays dark.
    /// </summary>
    private bool _isConnected = false;
    private bool _isScreenSharing = false;
    private bool _isWebcamActive = false;
    private readonly Dictionary<string, List<string>> _lastParticipantsSnapshot =
        new Dictionary<string, List<string>>(StringComparer.Ordinal);
    private const int UmbralHablando = 20;
    private readonly Dictionary<string, List<string>> _presenceCache =
    new(StringComparer.Ordinal);

    private readonly Dictionary<string, List<string>> _uiPresenceCache = new();

    private List<MediaDeviceDto> _mics = new();
    private List<MediaDeviceDto> _outputs = new();

    /// <summary>
    /// Identities added by MarcarConexionActiva; as a set it ignores repeats, and it is emptied
    /// when the page reports "disconnected".
    /// </summary>
    private HashSet<string> _p2pActivos = new();

    /// <summary>
    /// Channel that SendMessageAsync posts to and whose entry in MessagesByChannel the progress
    /// handlers update in place.
    /// </summary>
    private long _currentTextChannelId;
    private HttpClient _httpClient;
    private CancellationTokenSource _pollingCts;
    private TreeViewNode _privadosNode;
    private VoipConfig _voipConfig;
    private string Token;
    private bool _modoPrivado = false;
    private string _destinatarioPrivado = null;
    /// <summary>
    /// Kept current by the window Activated handler wired in the constructor; it stays true if no
    /// main window exists.
    /// </summary>
    private bool _appEnFoco = true;
    private Dictionary<string, ObservableCollection<ChatMessageModel>> _privateChatCache = new();
    private ObservableCollection<UsuarioCanal> _usuariosPrivados = new ObservableCollection<UsuarioCanal>();
    /// <summary>
    /// The eight meter rectangles in the order VU1 to VU8, so index 0 is the lowest bar and the
    /// colour thresholds in ActualizarNivelVolumen count from it.
    /// </summary>
    private Rectangle[] _vuBars;
    public DataTemplate FileTemplate { get; set; }
    /// <summary>
    /// Last accepted receive percentage, used to throttle "fileProgress" updates; the send side
    /// keeps its own value in the next field, and both are single values shared by every transfer.
    /// </summary>
    private double _lastFileProgress = 0;
    private double _lastFileSendProgress = 0;
    private ChatMessageFileItemModel _currentFileItem;
    /// <summary>
    /// Live file item models keyed by file key; progress messages find the item here, and finish,
    /// cancel and receipt remove it.
    /// </summary>
    private Dictionary<string, ChatMessageFileItemModel> _fileTransfers = new();
    /// <summary>
    /// Buffers keyed by file key or name; the handlers here only remove entries from it.
    /// </summary>
    private Dictionary<string, MemoryStream> _incomingFiles = new();
    /// <summary>
    /// Item1 is read by "fileSendStarted" as the destination: null or blank means the selected
    /// channel, "__staff__" the staff channel, anything else a private-chat nick looked up in
    /// _canalesPrivados.
    /// </summary>
    private readonly Dictionary<string, (string filename, StorageFile file)> _pendingFileSends = new();
    /// <summary>
    /// Destination marker per file key, copied from the pending send, which the progress handlers
    /// use to pick the channel whose cache they update.
    /// </summary>
    private readonly Dictionary<string, string> _fileTransferOwners = new();
    /// <summary>
    /// One token per file key, handed to the chat-service send; it is cancelled by the item's
    /// Cancel button or by a "fileCancelled" message and then removed.
    /// </summary>
    private readonly Dictionary<string, CancellationTokenSource> _fileSendCancelTokens = new Dictionary<string, CancellationTokenSource>();
    /// <summary>
    /// Keys are added when a send is cancelled; the code here only adds to it.
    /// </summary>
    private readonly HashSet<string> _cancelledFileTransfers = new HashSet<string>();
    private PeriodicTimer _presenceTimer;
    private CancellationTokenSource _presenceCts;
    /// <summary>
    /// Guards StartPresenceBackground so only one polling loop runs; StopPresenceBackground resets
    /// it so polling can be started again.
    /// </summary>
    private bool _presenceRunning;
    private bool _blinkState = false;
    private DispatcherTimer _blinkTimer;
    /// <summary>
    /// Holds each (WebView2, item) pair whose event handlers were already attached; HashSet.Add
    /// returns false for a repeat, so handlers are wired once per pair.
    /// </summary>
    private readonly HashSet<(WebView2, ChatMessageItemModel)> _youtubeWebViewsConfigurados = new();
    public VoipPanel()
    {
        InitializeComponent();
        // App.MainAppWindow can be null here, in which case no focus tracking is wired and
        // _appEnFoco keeps its initial true.
        var w = App.MainAppWindow;
        if (w != null)
        {
            w.Activated += (s, e) =>
            {
                // Any activation state other than Deactivated, whether code or pointer activation,
                // counts as the app being in focus.
                _appEnFoco = e.WindowActivationState != WindowActivationState.Deactivated;
            };
        }
        _livekitApi = new LivekitApiClient(new HttpClient());
        SetEstado("Desconectado", Colors.Gray);
        // Config is loaded before the WebView is set up; EnviarConfigAlHtmlAsync returns without
        // sending anything while it is null.
        _voipConfig = VoipConfigHelper.Load();

        CargarCanales();
        // InicializarWebView is async void, so the constructor carries on before the WebView is
        // ready; ExecJsAsync and EvalJsAsync return early while CoreWebView2 is still null.
        InicializarWebView();
        // Presence polling starts as soon as the page is built, independent of any voice
        // connection.
        StartPresenceBackground();
        _vuBars = new Rectangle[]
{
        VU1, VU2, VU3, VU4, VU5, VU6, VU7, VU8
};
        // The public mode toggle starts checked.
        BTN_Publico.IsChecked = true;
    }

    private async void InicializarWebView()
    {
        // CoreWebView2 is null until this await finishes, so every setting and handler below
        // depends on it.
        await LiveKitWebView.EnsureCoreWebView2Async();
        var core = LiveKitWebView.CoreWebView2;

        // Web messages must be enabled for the page's postMessage calls to reach
        // CoreWebView2_WebMessageReceived; context menus and dev tools are turned off for the
        // embedded page.
        core.Settings.IsWebMessageEnabled = true;
        core.Settings.AreDefaultContextMenusEnabled = false;
        core.Settings.AreDevToolsEnabled = false;

        // Handlers are attached before navigating so that permission prompts and messages raised
        // while the page loads are not missed.
        core.PermissionRequested += CoreWebView2_PermissionRequested;
        core.WebMessageReceived += CoreWebView2_WebMessageReceived;

        string htmlPath = Path.Combine(AppContext.BaseDirectory, "Assets", "Voip", "livekit.html");
        string folder = Path.GetDirectoryName(htmlPath);

        // Maps a virtual host name onto the Assets/Voip folder so livekit.html and its neighbours
        // load over https from disk, which gives the page a secure context for microphone and
        // camera access.
        core.SetVirtualHostNameToFolderMapping(
            "assets.local",
            folder,
            CoreWebView2HostResourceAccessKind.Allow
        );

        // Loads the LiveKit page from the mapped host; starting a call waits for the
        // navigation-completed handler below.
        core.Navigate("https://assets.local/livekit.html");
    }



    // ================= DISCONNECT =================

    private async void Disconnect_Click(object sender, RoutedEventArgs e)
    {
        // _isMuted and the status text are reset only if the disconnect succeeds; any exception is
        // shown in red in the status line instead.
        try
        {
            await DisconnectVoipAsync();
            _isMuted = false;
            SetEstado("Desconectado", Colors.Gray);
        }
        catch (Exception ex)
        {
            SetEstado("❌ Error desconectando: " + ex.Message, Colors.Red);
        }
    }

    // ================= HTML ↔ C# =================
    private async void LiveKitWebView_NavigationCompleted(
        object sender,
        CoreWebView2NavigationCompletedEventArgs e)
    {
        // Without a waiting token there is nothing to start, so navigations that do not follow a
        // connect request are ignored.
        if (string.IsNullOrEmpty(_pendingToken))
            return;

        // The selected channel's title is the room name and may be null; LiveKit is started first
        // and the device and sound config is pushed afterwards.
        await StartLiveKitAsync(_pendingToken, _canalSeleccionado?.Titulo);
        await EnviarConfigAlHtmlAsync();
        // Clearing the token means a later reload of the page does not join the room again.
        _pendingToken = null;
    }

    private void CoreWebView2_PermissionRequested(
        CoreWebView2 sender,
        CoreWebView2PermissionRequestedEventArgs args)
    {
        // Only microphone and camera requests are granted; every other permission kind keeps the
        // state WebView2 gave it.
        if (args.PermissionKind == CoreWebView2PermissionKind.Microphone ||
            args.PermissionKind == CoreWebView2PermissionKind.Camera)
        {
            args.State = CoreWebView2PermissionState.Allow;
        }
    }

    private async void CoreWebView2_WebMessageReceived(
        object sender,
        CoreWebView2WebMessageReceivedEventArgs e)
    {
        // The page posts JSON objects whose action field picks the branch below; actions that
        // match no case are ignored.
        var msg = JsonSerializer.Deserialize<WebMessage>(e.WebMessageAsJson);
        switch (msg.action)
        {
            case "connected":
                // The screen-sharing flag is reset and avatars are sent to the page before the
                // call controls are enabled.
                _isConnected = true;
                _isScreenSharing = false;
                await EnviarAvataresAlWebView();
                SetEstado("🟢 Conectado a " + _canalSeleccionado?.Titulo,
                                      Microsoft.UI.Colors.LimeGreen);
                BtnMuteMic.IsEnabled = true;
                BtnMuteOutput.IsEnabled = true;
                BtnWebcam.IsEnabled = true;
                BtnShareScreen.IsEnabled = true;
                BtnSendFile.IsEnabled = true;
                break;

            case "mic":
                // The page reports its own mute state, which keeps the meter logic in step with
                // it.
                _isMuted = msg.muted;
                break;

            case "volume":
                ActualizarNivelVolumen(msg.level);
                break;

            case "microphones-loaded":
                // Device handling for microphones, speakers, webcams and screens follows one
                // pattern: an empty or missing list clears the stored device and disables the
                // button; otherwise a saved device is kept, or the first device in the list is
                // chosen, and the config is pushed back to the page. For example, with no saved
                // microphone and a list of A then B, A is saved.
                await Dispatcher.InvokeAsync(() =>
                {
                    try
                    {
                        var json = msg.microphones?.GetRawText();
                        // GetRawText returns the list's JSON text; a null field leaves json null,
                        // which takes the same clear-and-disable path as a blank list.
                        if (string.IsNullOrWhiteSpace(json))
                        {
                            SettingsManager.UpdateSetting(s => s.VoipMicrophoneDevice = "");
                            BtnMuteMic.IsEnabled = false;
                            return;
                        }

                        var num = JsonSerializer.Deserialize<List<MediaDeviceDto>>(json);

                        if (num == null || num.Count == 0)
                        {
                            SettingsManager.UpdateSetting(s => s.VoipMicrophoneDevice = "");
                            BtnMuteMic.IsEnabled = false;
                            return;
                        }

                        var settings = SettingsManager.Settings;
                        BtnMuteMic.IsEnabled = true;
                        // The fallback is written straight onto the live Settings object and then
                        // persisted through UpdateSetting on the next line.
                        if (string.IsNullOrWhiteSpace(settings.VoipMicrophoneDevice))
                            settings.VoipMicrophoneDevice = num[0].DeviceId;;

                        SettingsManager.UpdateSetting(s => s.VoipMicrophoneDevice = settings.VoipMicrophoneDevice);
                        

                        // The config push is not awaited, so the dispatcher callback finishes
                        // without waiting for the script to run.
                        _ = EnviarConfigAlHtmlAsync();
                    }
                    catch (Exception ex)
                    {                        
                        SettingsManager.UpdateSetting(s => s.VoipMicrophoneDevice = "");
                        BtnMuteMic.IsEnabled = false;
                    }
                });

                break;

            case "speakers-loaded":
                {
                    // Unlike the other device cases this one runs on the message handler's own
                    // thread, and its early returns leave the whole handler, not only this case.
                    try
                    {
                        var json = msg.output?.GetRawText();
                        if (string.IsNullOrWhiteSpace(json))
                        {
                            SettingsManager.UpdateSetting(s => s.VoipOutputDevice = "");
                            BtnMuteOutput.IsEnabled = false;
                            return;
                        }

                        var num = JsonSerializer.Deserialize<List<MediaDeviceDto>>(json);

                        if (num == null || num.Count == 0)
                        {
                            SettingsManager.UpdateSetting(s => s.VoipOutputDevice = "");
                            BtnMuteOutput.IsEnabled = false;
                            return;
                        }

                        var settings = SettingsManager.Settings;
                        BtnMuteOutput.IsEnabled = true;
                        if (string.IsNullOrWhiteSpace(settings.VoipOutputDevice))
                            settings.VoipOutputDevice = num[0].DeviceId;

                        SettingsManager.UpdateSetting(s => s.VoipOutputDevice = settings.VoipOutputDevice);
                        

                        _ = EnviarConfigAlHtmlAsync();
                    }
                    catch (Exception ex)
                    {
                        SettingsManager.UpdateSetting(s => s.VoipOutputDevice = "");
                        BtnMuteOutput.IsEnabled = false;
                    }

                    break;
                }

            case "webcam-ready":
                // The webcam list is read from the message's screen field, the same field the
                // screen-ready case reads.
                await Dispatcher.InvokeAsync(async () =>
                {
                    try
                    {
                        var json = msg.screen?.GetRawText();
                        if (string.IsNullOrWhiteSpace(json))
                        {
                            SettingsManager.UpdateSetting(s => s.VoipWebcamDevice = "");
                            BtnWebcam.IsEnabled = false;
                            return;
                        }

                        var num = JsonSerializer.Deserialize<List<MediaDeviceDto>>(json);

                        if (num == null || num.Count == 0)
                        {
                            SettingsManager.UpdateSetting(s => s.VoipWebcamDevice = "");
                            BtnWebcam.IsEnabled = false;
                            return;
                        }

                        var settings = SettingsManager.Settings;
                        BtnWebcam.IsEnabled = true;
                        if (string.IsNullOrWhiteSpace(settings.VoipWebcamDevice))
                            settings.VoipWebcamDevice = num[0].DeviceId;

                        SettingsManager.UpdateSetting(s => s.VoipWebcamDevice = settings.VoipWebcamDevice);
                        

                        _ = EnviarConfigAlHtmlAsync();

                        // After the config push, the stored device id is turned into a device name
                        // for the page's setCameraDevice call.
                        string deviceName = await GetWebCamDeviceNameFromId(SettingsManager.Settings.VoipWebcamDevice);

                        // The name is passed through JsonSerializer so that quotes or backslashes
                        // in it become a valid JavaScript string literal.
                        await ExecJsAsync($@"
                        window.setCameraDevice(
                        {JsonSerializer.Serialize(deviceName)});
                        ");
                    }
                    catch (Exception ex)
                    {                        
                        SettingsManager.UpdateSetting(s => s.VoipWebcamDevice = "");
                        BtnWebcam.IsEnabled = false;
                    }
                });
                break;

            case "screen-ready":
                // Screen sources use the same pattern as microphones, keyed on VoipScreenDevice
                // and the share button.
                await Dispatcher.InvokeAsync(() =>
                {
                    try
                    {
                        var json = msg.screen?.GetRawText();
                        if (string.IsNullOrWhiteSpace(json))
                        {
                            SettingsManager.UpdateSetting(s => s.VoipScreenDevice = "");
                            BtnShareScreen.IsEnabled = false;
                            return;
                        }

                        var num = JsonSerializer.Deserialize<List<MediaDeviceDto>>(json);

                        if (num == null || num.Count == 0)
                        {
                            SettingsManager.UpdateSetting(s => s.VoipScreenDevice = "");
                            BtnShareScreen.IsEnabled = false;
                            return;
                        }

                        var settings = SettingsManager.Settings;
                        BtnShareScreen.IsEnabled = true;
                        if (string.IsNullOrWhiteSpace(settings.VoipScreenDevice))
                            settings.VoipScreenDevice = num[0].DeviceId;

                        
                        SettingsManager.UpdateSetting(s => s.VoipScreenDevice = settings.VoipScreenDevice);
                        
                        
                        _ = EnviarConfigAlHtmlAsync();
                    }
                    catch (Exception ex)
                    {                        
                        SettingsManager.UpdateSetting(s => s.VoipScreenDevice = "");
                        BtnShareScreen.IsEnabled = false;
                    }
                });
                break;

            // "settings-saved" and "share-link" are accepted and deliberately do nothing.
            case "settings-saved":
                break;

            case "volume-updated":
                // Stores the per-participant volumes and mute flag in the VoIP config and echoes
                // them back to the page.
                await ActualizarVolumenParticipanteAsync(msg.identity, msg.micVolume, msg.screenVolume, msg.muted);
                break;

            case "share-link":
                break;

            case "play-sound":
                {
                    await PlaySoundAsync(msg.item);
                    break;
                }

            case "yt-opened":
                {
                    // A missing start offset becomes 0; a start of 42 yields an embed address
                    // whose start query value is 42.
                    var msgId = msg.messageId;
                    var start = msg.start ?? 0;

                    // Every cached channel is flattened into one list so the message can be found
                    // whatever channel it belongs to; the first item with that id wins.
                    var allMsgs = _chatCache.Values.SelectMany(c => c.Messages.Values).ToList();
                    var item = allMsgs
                        .SelectMany(m => m.Items)
                        .FirstOrDefault(i => i is ChatMessageItemModel ai && ai.MessageId == msgId);

                    if (item is ChatMessageItemModel videoItem)
                    {
                        // ExtractYoutubeId returns null for links it does not recognise, and that
                        // null ends up in the embed address as it stands.
                        var videoId = ExtractYoutubeId(videoItem.Url);
                        var embedUrl = $"https://www.youtube-nocookie.com/embed/{videoId}?start={start}";

                        await Dispatcher.InvokeAsync(() =>
                        {
                            // The item's ContentControl is the rendered template, so the WebView
                            // is reached through the VideoSock grid by name; any missing piece
                            // ends the callback quietly.
                            var contentElement = ((FrameworkElement)videoItem.ContentControl);
                            if (contentElement == null) return;

                            // Saco el Grid dentro del DataTemplate
                            var inner = contentElement.FindName("VideoSock") as Grid;
                            if (inner == null) return;

                            var webView = inner.FindName("YoutubeWebView") as WebView2;

                            if (webView != null)
                            {
                                if (!string.IsNullOrWhiteSpace(embedUrl))
                                {
                                    webView.Visibility = Visibility.Visible;
                                    webView.Width = 400;
                                    webView.Height = 225;

                                    // Inicializo si hace falta
                                    _ = webView.EnsureCoreWebView2Async();

                                    // Navigation happens only when the address differs, so a
                                    // repeat message does not reload a video that is already
                                    // playing.
                                    if (webView.Source == null ||
                                        webView.Source.AbsoluteUri != embedUrl)
                                    {
                                        webView.Source = new Uri(embedUrl);
                                    }
                                }
                            }
                        });
                    }

                    break;
                }

            case "yt-closed":
                {
                    // Looks the message up the same way as "yt-opened"; when found, its embed is
                    // hidden and navigated to a blank page.
                    var msgId = msg.messageId;
                    var allMsgs = _chatCache.Values.SelectMany(c => c.Messages.Values).ToList();
                    var item = allMsgs
                        .SelectMany(m => m.Items)
                        .FirstOrDefault(i => i is ChatMessageItemModel ai && ai.MessageId == msgId);

                    if (item is ChatMessageItemModel videoItem)
                    {
                        await Dispatcher.InvokeAsync(() =>
                        {
                            var contentElement = ((FrameworkElement)videoItem.ContentControl);
                            if (contentElement == null) return;

                            var inner = contentElement.FindName("VideoSock") as Grid;
                            if (inner == null) return;

                            var webView = inner.FindName("YoutubeWebView") as WebView2;

                            if (webView != null)
                            {
                                webView.Visibility = Visibility.Collapsed;
                                // Loading an empty document is what stops playback, since hiding
                                // the WebView alone keeps the page running.
                                webView.NavigateToString("<html><body></body></html>");
                            }
                        });
                    }

                    break;
                }

            case "self-disconnect-with-counter":
                {
                    try
                    {
                        // counter is read from the message but the increment below is always one.
                        var counter = msg.count;
                        var msgId = msg.messageId;

                        // Set inside the dispatcher lambda and read after the await, so the server
                        // update runs only if the message was found.
                        ChatMessageItemModel itemVideoModel = null;

                        // The increment touches both the model and the rendered TextBlock; both
                        // happen on the UI thread, while the server call afterwards runs outside
                        // it.
                        await Dispatcher.InvokeAsync(() =>
                        {
                            var allMsgs = _chatCache.Values.SelectMany(c => c.Messages.Values).ToList();
                            var item = allMsgs
                                .SelectMany(m => m.Items)
                                .FirstOrDefault(i => i is ChatMessageItemModel ai && ai.MessageId == msgId);

                            if (item is ChatMessageItemModel videoItem)
                            {
                                itemVideoModel = videoItem;
                                // The TextBlock is bumped separately from the model, so the shown
                                // count moves by one even though it is not rebound from the model.
                                itemVideoModel.IncrementarContador();

                                var contentElement = (FrameworkElement)videoItem.ContentControl;
                                if (contentElement == null) return;

                                // Busco el Grid dentro del DataTemplate
                                var inner = contentElement.FindName("VideoSock") as Grid;
                                if (inner == null) return;

                                // Busco el TextBlock del contador
                                var tb = inner.FindName("VideoCounterText") as TextBlock;
                                if (tb != null)
                                    tb.Text = (int.Parse(tb.Text) + 1).ToString();
                            }
                        });

                        if(itemVideoModel != null)
                        {
                            // The updated item is saved through the chat service, and the returned
                            // message replaces the cached one so the cache matches the server.
                            var message = await _chatService.UpdateMessageAsync(
                                itemVideoModel.ChannelId,
                                itemVideoModel.MessageId,
                                itemVideoModel);

                            // Nothing is cached when the service returns null or the channel has
                            // no cache entry.
                            if (message != null && _chatCache.TryGetValue(itemVideoModel.ChannelId, out var cache))
                            {
                                cache.Messages[itemVideoModel.MessageId] = message;
                                cache.LastMessageId = message.Id;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                    }

                    break;
                }
            case "fileSendProgress":
                // Send progress is throttled: 0 resets the last value, and other values are
                // dropped when they are less than 2 points above it, unless they reach 100. With a
                // last value of 10, 11.5 is dropped, 12 is kept, and 100 is always kept.
                var fileKey = msg.fileKey;
                double percent = msg.percent;

                if (percent == 0)
                    _lastFileSendProgress = 0;
                else
                {
                    if (percent - _lastFileSendProgress < 2 && percent < 100)
                        break;

                    _lastFileSendProgress = percent;
                }

                // The UI work is queued without awaiting it, so the message handler returns at
                // once.
                _ = Dispatcher.InvokeAsync(() =>
                {
                    try
                    {
                        // ----- CAPTURAR PRIVATE/PUBLIC QUE ENVÍA -----
                        var owner = _fileTransferOwners.TryGetValue(fileKey, out var o)
                            ? o : null;

                        // A missing owner means the selected channel, "__staff__" means the staff
                        // channel whose id matches _privateStaffChannelId, and any other owner is
                        // a private-chat nick; an unknown nick leaves canal null.
                        CanalInfo canal;
                        if (owner == null)
                            canal = _canalSeleccionado;
                        else if (owner == "__staff__")
                            canal = System.Linq.Enumerable.FirstOrDefault(_staffCanales, x => x.ChannelId == _privateStaffChannelId);
                        else
                            canal = _canalesPrivados.TryGetValue(owner, out var c) ? c : null;

                        if (_fileTransfers.TryGetValue(fileKey, out var item))
                        {
                            item.Progress = percent;
                            item.Size = $"{msg.mbSent} / {msg.mbTotal} MB";
                            // GetCacheFromCanal gives the chat cache for that channel; it is used
                            // directly in the branch below.
                            var cache = GetCacheFromCanal(canal);

                            // For a channel that is not on screen only the cache copy is replaced;
                            // once the item is done or failed, the final model is sent to the
                            // server in the background.
                            if (canal != _canalSeleccionado)
                            {
                                cache.Messages[item.MessageId] = item.ToModel();

                                if (item.IsDone || item.IsError)
                                {
                                    _ = Task.Run(async () =>
                                    {
                                        var finalModel = cache.Messages[item.MessageId];
                                        await _chatService.SendMessageAsync(cache.ChannelId, null, default, finalModel);
                                    });
                                }
                            }
                            // For the selected channel the message must already be in
                            // _messagesById, meaning it is on screen, before the visible lists are
                            // touched.
                            if (canal == _canalSeleccionado && cache != null && _messagesById.ContainsKey(item.MessageId))
                            {
                                // IndexOf over the cache keys gives -1 when this channel's cache
                                // does not hold the message, and then nothing is updated.
                                var index = cache.Messages.Keys.ToList().IndexOf(item.MessageId);

                                if (index != -1)
                                {
                                    // Actualiza la caché
                                    cache.Messages[item.MessageId] = item.ToModel();

                                    var newItem = item.ToModel();

                                    // A fresh model replaces the message in three places: the
                                    // global list found through GlobalIndexOfMessage, the current
                                    // channel's collection view (found by looking up the old
                                    // instance and then made current), and _messagesById. The old
                                    // instance has to be looked up before _messagesById is
                                    // overwritten at the end, or the collection lookup would
                                    // search for the new one.
                                    int gidx = GlobalIndexOfMessage(item.MessageId); if (gidx >= 0) _allMessages[gidx] = newItem; if (MessagesByChannel.TryGetValue(_currentTextChannelId, out var _clpProgress)) { int _li = _clpProgress.IndexOf(_messagesById[item.MessageId]); if (_li >= 0) { _clpProgress[_li] = newItem; _clpProgress.MoveCurrentToPosition(_li); } else { _clpProgress.MoveCurrentToPosition(_clpProgress.IndexOf(newItem)); } } _messagesById[item.MessageId] = newItem;

                                    // Si terminó, actualiza el botón en el mensaje
                                    if (item.IsDone || item.IsError)
                                    {
                                        _ = Task.Run(async () =>
                                        {
                                            var finalModel = cache.Messages[item.MessageId];
                                            await _chatService.SendMessageAsync(cache.ChannelId, null, default, finalModel);
                                        });
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                });
                break;

            case "fileProgress":
                var key = msg.key;
                // The receive side follows the same 2-point throttle as sends, using
                // _lastFileProgress and the message's key field.
                double percent1 = msg.percent;

                if (percent1 == 0)
                    _lastFileProgress = 0;
                else
                {
                    if (percent1 - _lastFileProgress < 2 && percent1 < 100)
                        break;

                    _lastFileProgress = percent1;
                }
                _ = Dispatcher.InvokeAsync(() =>
                {
                    try
                    {
                        var owner = _fileTransferOwners.TryGetValue(key, out var o) ? o : null;

                        CanalInfo canal;
                        if (owner == null)
                            canal = _canalSeleccionado;
                        else if (owner == "__staff__")
                            canal = System.Linq.Enumerable.FirstOrDefault(_staffCanales, x => x.ChannelId == _privateStaffChannelId);
                        else
                            canal = _canalesPrivados.TryGetValue(owner, out var c) ? c : null;

                        // Same channel resolution and cache and UI replacement as the send case,
                        // with the size text built from the received megabytes.
                        if (_fileTransfers.TryGetValue(key, out var item))
                        {
                            item.Progress = percent1;
                            item.Size = $"{msg.mbReceived} / {msg.mbTotal} MB";
                            var cache = GetCacheFromCanal(canal);

                            if (canal != _canalSeleccionado)
                            {
                                cache.Messages[item.MessageId] = item.ToModel();

                                if (item.IsDone || item.IsError)
                                {
                                    _ = Task.Run(async () =>
                                    {
                                        var finalModel = cache.Messages[item.MessageId];
                                        await _chatService.SendMessageAsync(cache.ChannelId, null, default, finalModel);
                                    });
                                }
                            }
                            if (canal == _canalSeleccionado && cache != null && _messagesById.ContainsKey(item.MessageId))
                            {
                                var index = cache.Messages.Keys.ToList().IndexOf(item.MessageId);

                                if (index != -1)
                                {
                                    // Actualiza la caché
                                    cache.Messages[item.MessageId] = item.ToModel();

                                    var newItem = item.ToModel();

                                    int gidx = GlobalIndexOfMessage(item.MessageId); if (gidx >= 0) _allMessages[gidx] = newItem; if (MessagesByChannel.TryGetValue(_currentTextChannelId, out var _clpProgress)) { int _li = _clpProgress.IndexOf(_messagesById[item.MessageId]); if (_li >= 0) { _clpProgress[_li] = newItem; _clpProgress.MoveCurrentToPosition(_li); } else { _clpProgress.MoveCurrentToPosition(_clpProgress.IndexOf(newItem)); } } _messagesById[item.MessageId] = newItem;

                                    // Si terminó, actualiza el botón en el mensaje
                                    if (item.IsDone || item.IsError)
                                    {
                                        _ = Task.Run(async () =>
                                        {
                                            var finalModel = cache.Messages[item.MessageId];
                                            await _chatService.SendMessageAsync(cache.ChannelId, null, default, finalModel);
                                        });
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                });
                break;

            case "fileReceived":
                var fileName = msg.name;
                var mime = msg.type;
                var base64 = msg.data;

                // The whole file arrives in base64 in one message and is decoded into a byte array
                // in memory.
                await Dispatcher.InvokeAsync(async () =>
                {
                    try
                    {
                        byte[] bytes = Convert.FromBase64String(base64);

                        // Guarda temporalmente en la carpeta temporal
                        var tempPath = Path.Combine(
                            Path.GetTempPath(),
                            $"inviu_recv_{Guid.NewGuid()}_{Path.GetFileName(fileName)}");

                        // The temp name joins a new GUID with only the file-name part of the sent
                        // name, so directory parts in it are dropped and two receipts of the same
                        // name do not collide.
                        await File.WriteAllBytesAsync(tempPath, bytes);

                        // Enviar al MultiFileService como si hubiera sido recibido de red
                        MultiFileService.Instance.SetFileMetadata(fileName, tempPath, mime);
                        // Metadata is registered before OnFileReceived is called with the same
                        // temp path, and the temp file is deleted right after that call returns.
                        MultiFileService.Instance.OnFileReceived(tempPath);

                        // BORRAR EL OBJETO PARA AHORRAR RAM
                        _fileTransfers.Remove(fileName);

                        // Borrar registro del propietario
                        _fileTransferOwners.Remove(fileName);

                        // BORRAR EL MemoryStream SI SE GENERÓ
                        if (_incomingFiles.ContainsKey(fileName))
                            _incomingFiles.Remove(fileName);

                        // Borrar el archivo temporal (opcional)
                        try
                        {
                            // Tracking entries above are removed using the file name as key, while
                            // the progress handlers key on the transfer key; a failed delete is
                            // ignored.
                            File.Delete(tempPath);
                        }
                        catch { /* ignorar */ }
                    }
                    catch (Exception ex){}
                });
                break;

            case "fileSendStarted":
                {
                    // Fired by the page when a send begins; it creates the outgoing message with a
                    // progress item and sends it through the chat service.
                    var fileNameStarted = msg.name;
                    var mimeStarted = msg.type;
                    var tempPathStarted = msg.tempPath;
                    var keyStarted = msg.fileKey;
                    var author = _chatService.Me;

                    // The indexer needs a token to be registered under this key before the page
                    // reports the start, otherwise it throws.
                    var cts = _fileSendCancelTokens[keyStarted];

                    await Dispatcher.InvokeAsync(async () =>
                    {
                        var thumbResource = GetMimeCategoryIcon(mimeStarted);

                        var authorUser = GetCurrentAuthor();

                        // The item starts at 0% with a Cancel button whose click cancels the
                        // token, records the key as cancelled, drops its tracking entries and asks
                        // the page to stop sending.
                        var item = new ChatMessageFileItemModel
                        {
                            IsIncoming = false,
                            Progress = 0,
                            Size = "Enviando...",
                            Filename = fileNameStarted,
                            MimeType = mimeStarted,
                            Thumb = thumbResource,
                            AuthorAvatar = authorUser.AvatarUrl,
                            BtnContent = "Cancelar",

                            BtnClick = async (sender, e) =>
                            {
                                cts.Cancel();
                                _cancelledFileTransfers.Add(keyStarted);
                                _fileTransfers.Remove(keyStarted);
                                _fileTransferOwners.Remove(keyStarted);
                                _fileSendCancelTokens.Remove(keyStarted);
                                try
                                {
                                    await ExecJsAsync($@"
        window.cancelSend({System.Text.Json.JsonSerializer.Serialize(keyStarted)});
    ");
                                }
                                catch { }
                            }
                        };

                        // The owner marker is copied from the pending send so progress messages
                        // for this key find the same destination.
                        _fileTransferOwners[keyStarted] = _pendingFileSends.TryGetValue(keyStarted, out var p) ? p.Item1 : null;
                        _fileTransfers[keyStarted] = item;

                        var msgObj = new ChatMessageModel
                        {
                            Id = keyStarted,
                            Created_At = DateTime.Now.ToString("HH:mm"),
                            Owner = author.Nick,
                            OwnerUserId = _chatService.MyUserId,
                            Items = new List<ChatMessageFileItemModel> { item }
                        };

                        // The destination comes from the pending send's Item1; when no channel
                        // matches, the handler stops after the item and owner are already
                        // registered.
                        string targetNick = _pendingFileSends.TryGetValue(keyStarted, out var pending) ? pending.Item1 : null;
                        CanalInfo canalDestino = null;

                        if (string.IsNullOrWhiteSpace(targetNick))
                            canalDestino = _canalSeleccionado;
                        else if (targetNick == "__staff__")
                            canalDestino = System.Linq.Enumerable.FirstOrDefault(_staffCanales, x => x.ChannelId == _privateStaffChannelId);
                        else if (_canalesPrivados.TryGetValue(targetNick, out var canal))
                            canalDestino = canal;

                        if (canalDestino == null) return;

                        // The message id is the file key, so later updates to the cache entry use
                        // that key.
                        var cache = await GetCacheFromCanalAsync(canalDestino);
                        cache.Messages[msgObj.Id] = msgObj;

                        // When the flag tested here is set, the whole message list is rebuilt;
                        // otherwise the message is appended only if its channel is the one on
                        // screen.
                        if (deshacerlaCompletamenteReview)
                        {
                            RefreshMessagesUI();
                        }
                        else if (canalDestino == _canalSeleccionado)
                            AddMessageItemToChat(msgObj);

                        // The send route matches the destination: channel send for null, staff
                        // send for "__staff__", private send to the nick otherwise.
                        if (targetNick == null)
                        {
                            // Each send runs on the thread pool without awaiting its result; the
                            // token lets the Cancel button stop it.
                            _ = Task.Run(() =>
                            {
                                _chatService.SendMessageAsync(canalDestino.ChannelId, "", cts.Token, msgObj);
                            });
                        }
                        else if(targetNick == "__staff__")
                        {
                            _ = Task.Run(() =>
                            {
                                _chatService.SendMessageStaffAsync(targetNick, msgObj, cts.Token);
                            });
                        }
                        else
                        {
                            _ = Task.Run(() =>
                            {
                                _chatService.SendMessagePrivateAsync(targetNick, msgObj, _currentTextChannelId, cts.Token);
                            });
                        }
                    });
                }
                break;

            case "fileSendFinished":
                var finishedKey = msg.fileKey;

                // Once the page reports a finished send, every tracking entry for the key is
                // removed on the UI thread.
                await Dispatcher.InvokeAsync(() =>
                {
                    try
                    {
                        // The ContainsKey checks do no extra work, since Dictionary.Remove already
                        // returns false for a missing key.
                        if (_pendingFileSends.ContainsKey(finishedKey))
                            _pendingFileSends.Remove(finishedKey);

                        // BORRAR EL ChatMessageFileItemModel DE _fileTransfers
                        _fileTransfers.Remove(finishedKey);

                        // Borrar registro del propietario
                        _fileTransferOwners.Remove(finishedKey);

                        // BORRAR EL MemoryStream SI SE GENERÓ
                        if (_incomingFiles.ContainsKey(finishedKey))
                            _incomingFiles.Remove(finishedKey);

                        if (_fileSendCancelTokens.ContainsKey(finishedKey))
                            _fileSendCancelTokens.Remove(finishedKey);
                    }
                    catch (Exception ex)
                    {
                    }
                });
                break;
            case "fileCancelled":
                // Runs on the message handler's thread without the dispatcher; the token is
                // cancelled only if this key still has one.
                var cancelledKey = msg.fileKey;

                // Si tenemos un token de cancelación para este envío, cancelarlo y limpiar
                if (_fileSendCancelTokens.TryGetValue(cancelledKey, out var cancelCtsEntry))
                {
                    // A cancel that throws is ignored so the cleanup below always runs.
                    try { cancelCtsEntry.Cancel(); } catch { }
                    // añadir a la lista de cancelados para que toda la lógica lo ignore
                    _cancelledFileTransfers.Add(cancelledKey);
                    // quitar token usado para evitar reuso
                    _fileSendCancelTokens.Remove(cancelledKey);
                }

                // limpiar estructuras relacionadas
                _pendingFileSends.Remove(cancelledKey);
                // Cleanup runs even for keys with no token, so a cancel reported after the Cancel
                // button was pressed still clears leftovers.
                _fileTransfers.Remove(cancelledKey);
                _fileTransferOwners.Remove(cancelledKey);
                _incomingFiles.Remove(cancelledKey);
                break;

            case "disconnected":
                // Resets every call flag and clears the peer set before removing the user from the
                // channel tree.
                _isConnected = false;
                _isScreenSharing = false;
                _isWebcamActive = false;
                _p2pActivos.Clear();
                // The status text and buttons are reset only after RemoverUsuarioCanal completes.
                await RemoverUsuarioCanal();

                SetEstado("Desconectado", Colors.Gray);
                _isOutputMuted = false;
                BtnMuteMic.IsEnabled = false;
                BtnMuteOutput.IsEnabled = false;
                BtnWebcam.IsEnabled = false;
                BtnShareScreen.IsEnabled = false;
                BtnSendFile.IsEnabled = false;
                break;
        }
    }


    private void MarcarConexionActiva(string identity)
    {
        // Blank identities are ignored; the set makes repeat calls harmless.
        if (string.IsNullOrWhiteSpace(identity)) return;
        _p2pActivos.Add(identity);
    }


    private void StartPresenceBackground()
    {
        // A second call while polling is running returns at once, so only one loop exists.
        if (_presenceRunning) return;
        _presenceRunning = true;

        _presenceCts = new CancellationTokenSource();
        // PeriodicTimer ticks every five seconds; its first tick comes after five seconds, not
        // immediately.
        _presenceTimer = new PeriodicTimer(TimeSpan.FromSeconds(5));

        var token = _presenceCts.Token;
        // The token and timer are copied to locals so that a restart assigning new fields does not
        // change the loop that is already running.
        var timer = _presenceTimer;
        // The loop is fire-and-forget on the thread pool; it ends when WaitForNextTickAsync throws
        // OperationCanceledException after the token is cancelled.
        Task.Run(async () =>
        {
            try
            {
                while (await timer.WaitForNextTickAsync(token))
                {
                    try
                    {
                        var rooms = await _livekitApi.GetRoomsAsync();

                        // Rooms are fetched off the UI thread and drawn through DispatcherQueue;
                        // an error in one tick is swallowed so polling goes on.
                        DispatcherQueue.TryEnqueue(() =>
                        {
                            PintarSalasDesdeApi(rooms);
                        });
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
        });
    }

    private void StopPresenceBackground()
    {
        // Does nothing when polling is not running; otherwise it cancels the token, which ends the
        // loop on its next wait.
        if (!_presenceRunning) return;
        _presenceRunning = false;

        // The timer is not disposed here; a later start creates a new timer and token.
        _presenceCts?.Cancel();
    }

    // ================= UI =================
    private void SetEstado(string texto, Color color)
    {
        TB_Estado.Text = texto;
        TB_Estado.Foreground = new SolidColorBrush(color);
    }

    // ================= HTML CONTROL =================
    private async Task ExecJsAsync(string script)
    {
        // Scripts sent before the WebView is ready are dropped without error.
        if (LiveKitWebView?.CoreWebView2 == null) return;
        // The script is wrapped in a Promise then-callback with try/catch, so it runs as a
        // microtask and any exception is logged to the page console instead of reaching C#.
        script = @"
Promise.resolve().then(() => {
    try {
        " + script + @"
    } catch(e) {
        console.error(e);
    }
});
";
        // Because of the wrapper, the script's own return value never comes back here; EvalJsAsync
        // is the variant that returns one.
        await LiveKitWebView.CoreWebView2.ExecuteScriptAsync(script);
    }

    private async Task<string> EvalJsAsync(string script)
    {
        if (LiveKitWebView?.CoreWebView2 == null) return null;

        // ExecuteScriptAsync returns the result as JSON; trimming the quotes turns a string result
        // such as "abc" into abc, but escape sequences inside it are left as they are.
        var raw = await LiveKitWebView.CoreWebView2.ExecuteScriptAsync(script);
        return raw?.Trim('"');
    }

    /// <summary>
    /// Token and room are serialized as JavaScript string literals, and the call is skipped on the
    /// page if startLiveKit is not defined.
    /// </summary>
    public Task StartLiveKitAsync(string token, string room) =>
     ExecJsAsync($@"
    window.startLiveKit &&
    window.startLiveKit(
        {JsonSerializer.Serialize(token)},
        {JsonSerializer.Serialize(room)}
    );");

    public async Task EnviarConfigAlHtmlAsync()
    {
        // Nothing is sent until the VoIP config has been loaded.
        if (_voipConfig == null) return;
        var settings = SettingsManager.Settings;

        // Stored device ids are turned into device labels, which is what the page receives,
        // together with the audio, sound and participant settings from the config.
        var config = new
        {
            Audio = _voipConfig.Audio,
            Devices = new
            {
                InputDeviceLabel = GetDeviceNameFromId(settings.VoipMicrophoneDevice),
                OutputDeviceLabel = GetDeviceNameFromId(settings.VoipOutputDevice),
                WebcamDeviceLabel = await GetWebCamDeviceNameFromId(settings.VoipWebcamDevice)
            },
            Sounds = _voipConfig.Sounds,
            Participants = _voipConfig.Participants
        };

        // The anonymous object is serialized to JSON and embedded directly as a JavaScript object
        // literal in the call below.
        string json = JsonSerializer.Serialize(config);

        await ExecJsAsync($"window.lkApplyConfig && window.lkApplyConfig({json});");

        // A fixed list of ICE servers is sent: one STUN server and one TURN server reachable over
        // UDP and TCP, with the same credentials for both.
        await ExecJsAsync(@"
window.setTurnConfig && window.setTurnConfig([
    {
        urls: 'stun:stun.l.google.com:19302'
    },
    {
        urls: 'turn:voip.voicehub.example:3478?transport=udp',
        username: 'launcher',
        credential: 'TURN_CREDENTIAL_PLACEHOLDER'
    },
    {
        urls: 'turn:voip.voicehub.example:3478?transport=tcp',
        username: 'launcher',
        credential: 'TURN_CREDENTIAL_PLACEHOLDER'
    }
]);
");


        // The status line shows the microphone label that was just sent.
        SetDevice("Mic activo: " + config.Devices.InputDeviceLabel);
    }
    private async Task EnviarAvataresAlWebView()
    {
        // Maps each channel user's identity to their avatar URL; if an identity appears under
        // several nodes, the last node visited wins.
        var mapa = new Dictionary<string, string>();

        foreach (var node in TV_Canales.RootNodes)
            RecorrerNodo(node, mapa);

        string json = JsonSerializer.Serialize(mapa);

        await ExecJsAsync($"window.updateAvatars && window.updateAvatars({json});");
    }

    private void RecorrerNodo(TreeViewNode node, Dictionary<string, string> mapa)
    {
        // Walks the tree depth first, so users nested under any channel node are included.
        if (node.Content is UsuarioCanal u)
        {
            mapa[u.Identity] = u.AvatarUrl;
        }

        foreach (var child in node.Children)
            RecorrerNodo(child, mapa);
    }

    private async Task PlaySoundAsync(SoundItem sound)
    {
        // A null sound item is ignored.
        if (sound == null) return;

        // The invariant culture keeps the decimal point a dot, so the volume is valid JavaScript
        // in any locale.
        string volume = sound.Volume.ToString(CultureInfo.InvariantCulture);

        await ExecJsAsync($@"
    window.lkPlaySound(
        {JsonSerializer.Serialize(sound.File)},
        {volume}
    );");
    }

    private void ActualizarNivelVolumen(int level)
    {
        // While disconnected or with either mute on, every bar is painted dark grey and the level
        // is ignored.
        if(!_isConnected || _isMuted || _isOutputMuted)
        {
            foreach (var bar in _vuBars)
                bar.Fill = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 40, 40, 40));
            return;
        }
        // Integer division gives one bar per 6 level units; level 40 lights 6 bars (5 green, 1
        // yellow), level 48 or more lights all 8 with the last one red, and anything below 6
        // lights none.
        int barsActivas = level / 6;

        for (int i = 0; i < _vuBars.Length; i++)
        {
            if (i < barsActivas)
            {
                // Bars 0 to 4 are green, 5 and 6 yellow, 7 red; unlit bars go back to dark grey.
                if (i < 5)
                    _vuBars[i].Fill = new SolidColorBrush(Colors.LimeGreen);
                else if (i < 7)
                    _vuBars[i].Fill = new SolidColorBrush(Colors.Yellow);
                else
                    _vuBars[i].Fill = new SolidColorBrush(Colors.Red);
            }
            else
            {
                _vuBars[i].Fill =
                    new SolidColorBrush(Windows.UI.Color.FromArgb(255, 40, 40, 40));
            }
        }
    }

    private async Task ActualizarVolumenParticipanteAsync(string identity, double micVolume, double screenVolume, bool muted)
    {
        // Only participants already in the config are updated; an unknown identity is ignored and
        // nothing is saved.
        var p = _voipConfig.Participants.FirstOrDefault(x => x.Identity == identity);
        if (p == null) return;

        p.MicVolume = micVolume;
        p.ScreenVolume = screenVolume;
        p.Muted = muted;

        // The config is saved to disk before the change is sent back to the page.
        VoipConfigHelper.Save(_voipConfig);

        // Volumes use the invariant culture and the bool is lowercased so the arguments are valid
        // JavaScript literals.
        await ExecJsAsync($"window.lkUpdateParticipantVolume && " +
            $"window.lkUpdateParticipantVolume({JsonSerializer.Serialize(identity)}," +
            $"{micVolume.ToString(CultureInfo.InvariantCulture)}," +
            $"{screenVolume.ToString(CultureInfo.InvariantCulture)}," +
            $"{muted.ToString().ToLowerInvariant()});");
    }

    private string ExtractYoutubeId(string url)
    {
        // For short links the id is everything after the last slash; for example a link ending in
        // "/abc123" gives abc123.
        if (url.Contains("youtu.be/"))
        {
            var parts = url.Split('/');
            return parts.Last();
        }

        // For watch links the id is the v query parameter; with v=abc and t=5 in the query it
        // gives abc.
        if (url.Contains("watch?v="))
        {
            var uri = new Uri(url);
            var query = System.Web.HttpUtility.ParseQueryString(uri.Query);
            return query["v"];
        }

        // Any other link format yields null.
        return null;
    }

    private async void VideoThumbnail_Tapped(object sender, PointerRoutedEventArgs e)
    {
        // Toggles the inline player for the tapped thumbnail: the first tap opens it, a tap while
        // it is open closes it.
        if (sender is Image img && img.DataContext is ChatMessageItemModel item)
        {
            var videoId = ExtractYoutubeId(item.Url);
            // Links that give no id do nothing on tap.
            if (videoId == null) return;

            // contenedor del ThumbnailPanel
            var container = (RelativePanel)img.Parent;

            // el WebView2 está dentro del container
            var webView = (WebView2)container.FindName("YoutubeWebView");

            // inicializar WebView2 si es necesario
            if (webView.CoreWebView2 == null)
                await webView.EnsureCoreWebView2Async();

            // Configurar eventos una sola vez
            if (!item.IsVideoOpen)
            {
                // Handlers are attached only the first time this WebView and item are seen
                // together, so repeat opens do not stack them.
                if (_youtubeWebViewsConfigurados.Add((webView, item)))
                {
                // Local per configured pair, captured by the navigation handler so the
                // start-detection script is registered at most once for this WebView.
                bool scriptInyectado = false;
                // If the browser process fails, the item is marked closed and the WebView is
                // hidden and navigated to a blank page.
                webView.CoreWebView2.ProcessFailed += (s, args) =>
                {
                    // Si falla, cerrar y destruir
                    item.IsVideoOpen = false;
                    webView.Visibility = Visibility.Collapsed;

                    webView.NavigationCompleted += async (_, __) =>
                    {
                        await webView.CoreWebView2.ExecuteScriptAsync(@"
        try { if (window.ytPlayer && window.ytPlayer.destroy) window.ytPlayer.destroy(); } catch(e) {}
        document.body.innerHTML = '';
    ");
                        webView.Visibility = Visibility.Collapsed;
                    };

                    // Navegar a blanco
                    webView.NavigateToString("<html><body></body></html>");
                    webView.Visibility = Visibility.Collapsed;
                };
                // Detectar si YouTube bloquea el embed
                webView.CoreWebView2.NavigationCompleted += async (s, args) =>
                {
                    // Inyectar el estado de apertura
                    await webView.CoreWebView2.ExecuteScriptAsync($"window.isOpen = {item.IsVideoOpen.ToString().ToLower()};");

                    // The isOpen value written just above comes from IsVideoOpen as it stands, and
                    // that is set true only at the end of this handler; a failed navigation
                    // instead marks the video closed and hides it.
                    if (!args.IsSuccess)
                    {
                        item.IsVideoOpen = false;
                        webView.Visibility = Visibility.Collapsed;
                        return;
                    }

                    // 1) Obtener el título REAL directamente de la página UrlId
                    try
                    {
                        // The page title is read from the loaded embed; the quotes JSON adds to
                        // the result are trimmed, and a blank title leaves TituloVideo unchanged.
                        string title = await webView.CoreWebView2.ExecuteScriptAsync(
                            "document.title"
                        );

                        // Limpiar las comillas que devuelve ExecuteScriptAsync
                        title = title.Trim('"');

                        if (!string.IsNullOrWhiteSpace(title))
                            item.TituloVideo = title;
                    }
                    catch { }

                    // 2) scripts inyectados
                    string script = @"
(function waitForPlayer() {
    const player = document.querySelector('#movie_player');

    if (!player) {
        return setTimeout(waitForPlayer, 200);
    }

    function notifyStart() {
        if (!window.isOpen) return;
        const d = player.getDuration();
        const start = (d && d > 0) ? Math.floor(Math.random() * d) : 0;

        window.chrome.webview.postMessage({
            action: 'yt-opened',
            start: start,
            messageId: " + "" + item.MessageId + "" + @"
        });
    }

    let wasPlaying = false;

    player.addEventListener('transitionend', () => {
        const isPlaying = player.classList.contains('playing-mode');
        if (isPlaying && !wasPlaying) {
            wasPlaying = true;
            notifyStart();
        }
    });
})();
";
                    // The script polls every 200 ms for the player, and on its first move into
                    // playing mode posts "yt-opened" with a random start inside the video's
                    // duration, provided window.isOpen is true.
                    if (!scriptInyectado)
                    {
                        scriptInyectado = true;
                        // Scripts added with AddScriptToExecuteOnDocumentCreatedAsync run on
                        // documents created later, not on the one already loaded.
                        await webView.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(script);
                    }

                    // Marked open and shown only after a successful navigation.
                    item.IsVideoOpen = true;
                    webView.Visibility = Visibility.Visible;
                };

                // Messages from the embed page use the same WebMessage shape as the main page;
                // only "self-disconnect-with-counter" is handled.
                webView.WebMessageReceived += async (s, args) =>
                {
                    var msg = JsonSerializer.Deserialize<WebMessage>(args.WebMessageAsJson);
                    // The player is closed and its state set to -1 before the counter is raised,
                    // so it stops even if the lookup below fails.
                    if (msg.action == "self-disconnect-with-counter")
                    {
                        // Cerrar y destruir
                        item.IsVideoOpen = false;
                        webView.Visibility = Visibility.Collapsed;
                        item.PlayerState = -1;

                        webView.NavigationCompleted += async (_, __) =>
                        {
                            await webView.CoreWebView2.ExecuteScriptAsync(@"
        try { if (window.ytPlayer && window.ytPlayer.destroy) window.ytPlayer.destroy(); } catch(e) {}
        document.body.innerHTML = '';
    ");
                            webView.Visibility = Visibility.Collapsed;
                        };

                        // Navegar a blanco
                        webView.NavigateToString("<html><body></body></html>");
                        webView.Visibility = Visibility.Collapsed;

                        // The handling from here on mirrors the main handler's
                        // "self-disconnect-with-counter" case: raise the counter on the UI thread,
                        // then save the message and refresh the cache.
                        var counter = msg.count;
                        var msgId = msg.messageId;

                        ChatMessageItemModel itemVideoModel = null;

                        // The inner item variable shadows the captured item, and the lookup goes
                        // by the message id sent by the page.
                        await Dispatcher.InvokeAsync(() =>
                        {
                            var allMsgs = _chatCache.Values.SelectMany(c => c.Messages.Values).ToList();
                            var item = allMsgs
                                .SelectMany(m => m.Items)
                                .FirstOrDefault(i => i is ChatMessageItemModel ai && ai.MessageId == msgId);

                            if (item is ChatMessageItemModel videoItem)
                            {
                                itemVideoModel = videoItem;
                                itemVideoModel.IncrementarContador();

                                var contentElement = (FrameworkElement)videoItem.ContentControl;
                                if (contentElement == null) return;

                                // Busco el Grid dentro del DataTemplate
                                var inner = contentElement.FindName("VideoSock") as Grid;
                                if (inner == null) return;

                                // Busco el TextBlock del contador
                                var tb = inner.FindName("VideoCounterText") as TextBlock;
                                if (tb != null)
                                    tb.Text = (int.Parse(tb.Text) + 1).ToString();
                            }
                        });

                        // The server update and cache refresh run only if the message was found in
                        // a cached channel.
                        if (itemVideoModel != null)
                        {
                            var message = await _chatService.UpdateMessageAsync(
                                itemVideoModel.ChannelId,
                                itemVideoModel.MessageId,
                                itemVideoModel);

                            if (_chatCache.TryGetValue(itemVideoModel.ChannelId, out var cache) && message != null)
                            {
                                cache.Messages[itemVideoModel.MessageId] = message;
                                cache.LastMessageId = message.Id;
                            }
                        }
                    }
                };
                }

                // Mostrar WebView2 y navegar
                webView.Visibility = Visibility.Visible;
                // The player is shown at a fixed 400 by 225 size and loaded without autoplay,
                // starting at 0.
                webView.Width = 400;
                webView.Height = 225;
                webView.Source = new Uri($"https://www.youtube-nocookie.com/embed/{videoId}?autoplay=0&start=0");
            }
            else
            {
                // Closing hides the WebView and navigates it to an empty page so playback stops; a
                // handler added here clears the player when that blank page finishes loading.
                item.IsVideoOpen = false;
                webView.Visibility = Visibility.Collapsed;

                webView.NavigationCompleted += async (_, __) =>
                {
                    await webView.CoreWebView2.ExecuteScriptAsync(@"
        try { if (window.ytPlayer && window.ytPlayer.destroy) window.ytPlayer.destroy(); } catch(e) {}
        document.body.innerHTML = '';
    ");
                    webView.Visibility = Visibility.Collapsed;
                };

                // Navegar a blanco
                webView.NavigateToString("<html><body></body></html>");
                webView.Visibility = Visibility.Collapsed;
            }
        }
    }


    // click en el botón que se mostrará en el item
    private void OpenYoutubeExternally_Click(object sender, RoutedEventArgs e)
    {
        // Only absolute http or https links are opened; other schemes are ignored.
        if (sender is HyperlinkButton hb &&
            hb.DataContext is ChatMessageItemModel item &&
            !string.IsNullOrWhiteSpace(item.Url) &&
            Uri.TryCreate(item.Url, UriKind.Absolute, out var uri) &&
            (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
        {
            // UseShellExecute hands the URL to the system's default handler, usually the browser.
            Process.Start(new ProcessStartInfo
            {
                FileName = item.Url,
                UseShellExecute = true
            });
        }
    }

    private async void TB_Message_KeyDown(object sender, KeyRoutedEventArgs e)
    {
        // Enter sends and is marked handled so no newline is added; Shift+Enter falls through and
        // keeps the newline.
        if (e.Key == Windows.System.VirtualKey.Enter)
        {
            // The Shift state is read from the current thread's keyboard source at the moment
            // Enter arrives.
            bool shift = InputKeyboardSource.GetKeyStateForCurrentThread(
                Windows.System.VirtualKey.Shift
            ).HasFlag(CoreVirtualKeyStates.Down);

            if (!shift)
            {
                e.Handled = true;
                await SendMessageAsync();
            }
        }
    }

    private async Task SendMessageAsync()
    {
        // Text is trimmed before sending, and whitespace-only input sends nothing.
        string content = TB_Message.Text?.Trim();

        if (string.IsNullOrWhiteSpace(content))
            return;

        // Limpiar textbox antes de enviar
        TB_Message.Text = "";

        // 👉 Enviar al backend
        var newMessage = await _chatService.SendMessageAsync(
            _currentTextChannelId,
            content
        );

        // The text box was cleared before the await, so when the service returns null the text is
        // not put back.
        if (newMessage == null)
            return;

        // 👉 Actualizar caché
        if (!_chatCache.TryGetValue(_currentTextChannelId, out var cache))
            return;

        // The new message is cached only if the current channel already has a cache entry;
        // otherwise the UI is not refreshed.
        cache.Messages[newMessage.Id] = newMessage;
        cache.LastMessageId = newMessage.Id;

        // The visible list is rebuilt from the cache so the new message shows up.
        RefreshMessagesUI();
    }
}
