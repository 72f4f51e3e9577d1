/*
 * Hosts a cloud-gaming storefront in a WebView2 and diverts game launches away from the embedded
 * page, next to plain data classes for game lists, play statistics and cached metadata. The
 * constructor starts InicializarWebViewAsync, which waits for the core, attaches the navigation,
 * full-screen, new-window and web-message handlers, injects a click-capturing script and only then
 * sets Source. Play and launch URLs reached by navigation or window.open are opened in the system
 * browser, while a game tile click becomes a web message that opens a LunaGameWindow and minimises
 * the main window. The _isFullscreen flag is the only shared state, and it lets the top bar
 * animate only when the page's full-screen state really changes.
 */
using LandaBex.Extensions;
using LandaBex.Services;
using LandaBex.Views.Popups;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.Web.WebView2.Core;
using System.Diagnostics;
using System.Threading.Tasks;
using Windows.UI;
using WinRT.Interop;
using static System.Net.Mime.MediaTypeNames;
using static System.Runtime.InteropServices.JavaScript.JSType;

namespace LandaBex.Views.Panels;

/// <summary>
/// Bindable game entry whose setters raise PropertyChanged, so bound views refresh when metadata or
/// play data is filled in later.
/// </summary>
public sealed class GamesPlatformItem : System.ComponentModel.INotifyPropertyChanged
{
    private string _infoText = string.Empty;
    private Microsoft.UI.Xaml.Media.Imaging.BitmapImage? _coverSource;
    private int _playCount;
    private DateTime? _lastPlayed;

    public string Key { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Platform { get; set; } = string.Empty;
    public string PlatformId { get; set; } = string.Empty;
    public string Executable { get; set; } = string.Empty;
    public string InstallFolder { get; set; } = string.Empty;
    public string LaunchArgs { get; set; } = string.Empty;

    public Microsoft.UI.Xaml.Media.Imaging.BitmapImage? IconSource { get; set; }

    public Microsoft.UI.Xaml.Media.Imaging.BitmapImage? CoverSource
    {
        // CoverSource falls back to IconSource when no cover has been set, so a view bound to it
        // still shows the icon.
        get => _coverSource ?? IconSource;
        set
        {
            _coverSource = value;
            OnPropertyChanged(nameof(CoverSource));
        }
    }

    public string InfoText
    {
        get => _infoText;
        set
        {
            _infoText = value;
            OnPropertyChanged(nameof(InfoText));
        }
    }

    public int PlayCount
    {
        get => _playCount;
        set
        {
            _playCount = value;
            OnPropertyChanged(nameof(PlayCount));
            // PlayCountText is derived from PlayCount, so it gets its own notification; for
            // example, setting 3 makes bound text read "(3)".
            OnPropertyChanged(nameof(PlayCountText));
        }
    }

    public DateTime? LastPlayed
    {
        get => _lastPlayed;
        set
        {
            _lastPlayed = value;
            OnPropertyChanged(nameof(LastPlayed));
        }
    }

    public string PlayCountText => $"({PlayCount})";

    public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

    private void OnPropertyChanged(string propertyName)
        => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
}

/// <summary>
/// Plain statistics record with no change notification, holding the key, name, platform, count and
/// last play time of one game.
/// </summary>
public sealed class GamePlayStats
{
    public string Key { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Platform { get; set; } = string.Empty;
    public int PlayCount { get; set; }
    public DateTime? LastPlayed { get; set; }
}

/// <summary>
/// Plain metadata cache entry; CachedAt records when the info text and cover URL were stored.
/// </summary>
public sealed class GameMetadataCacheItem
{
    public string Key { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string InfoText { get; set; } = string.Empty;
    public string CoverUrl { get; set; } = string.Empty;
    public DateTime CachedAt { get; set; }
}

public sealed partial class LunaPanel : Page
{
    private const string LunaUrl = "https://luna.amazon.es/";
    /// <summary>
    /// Tracks the last full-screen state applied to the top bar, not to the window.
    /// </summary>
    private bool _isFullscreen = false;

    public LunaPanel()
    {
        InitializeComponent();
        // Not awaited, so the constructor returns before the WebView is ready; failures are caught
        // and logged inside the method.
        InicializarWebViewAsync();
    }

    // --- Navegación y carga ---
    private void LunaWebView_NavigationStarting(WebView2 sender, CoreWebView2NavigationStartingEventArgs args)
    {
        // The ring is shown at the start of every navigation and hidden again in
        // LunaWebView_NavigationCompleted.
        LoadingRing.IsActive = true;
        LoadingRing.Visibility = Visibility.Visible;

        string url = args.Uri ?? string.Empty;

        // A play URL is cancelled here and handed to the browser, so the embedded page never loads
        // the game itself.
        if (IsLunaPlayUrl(url))
        {
            // No abrimos WebView; abrimos un launcher externo con la URL.
            try
            {
                OpenExternal(url);
            }
            catch { /* ignore errors from external launcher */ }

            // cancelamos la navegación en el WebView principal
            args.Cancel = true;

            // Asegura que el WebView principal no entre en fullscreen por error
            ActivarPantallaCompleta(false);
        }
        else
        {
            // Comportamiento para otras URLs: cerrar overlay de fullscreen
            ActivarPantallaCompleta(false);
        }
    }

    /// <summary>
    /// Hides the loading ring and restores the normal window presenter when the page lands back on
    /// the storefront root.
    /// </summary>
    private void LunaWebView_NavigationCompleted(WebView2 sender, CoreWebView2NavigationCompletedEventArgs args)
    {
        LoadingRing.IsActive = false;
        LoadingRing.Visibility = Visibility.Collapsed;

        // The comparison ignores case, so the lower-casing only normalises the text; a null Source
        // gives an empty string, which never matches.
        var currentUrl = sender.Source?.ToString()?.ToLowerInvariant() ?? string.Empty;

        // Si termina en la pantalla principal, aseguramos modo normal
        if (currentUrl.StartsWith(LunaUrl, StringComparison.OrdinalIgnoreCase))
        {
            ActivarPantallaCompleta(false);
        }
    }

    // Determina si una URL corresponde a una ventana de juego de Luna
    private static bool IsLunaPlayUrl(string url)
    {
        // Null, empty or blank input is treated as not a play URL.
        if (string.IsNullOrWhiteSpace(url))
            return false;

        var lower = url.ToLowerInvariant();
        // A substring test anywhere in the URL, query included; for example, a path ending in
        // "/Play/abc" matches after lower-casing.
        return lower.Contains("/play/") || lower.Contains("/launch/");
    }

    // Abre la URL indicada usando el manejador por defecto del sistema.
    private static void OpenExternal(string url)
    {
        // Solo se abren direcciones web
        if (!Uri.TryCreate(url, UriKind.Absolute, out var uri)
            || (uri.Scheme != Uri.UriSchemeHttps && uri.Scheme != Uri.UriSchemeHttp))
            return;

        // Any absolute URL that is not http or https was already dropped above, so only web
        // addresses reach the shell.
        var psi = new ProcessStartInfo
        {
            FileName = url,
            UseShellExecute = true
        };
        // UseShellExecute hands the URL to the system's default handler, which normally opens the
        // browser.
        Process.Start(psi);
    }

    // --- Maneja el evento de pantalla completa (Jugar) ---
    private void CoreWebView2_ContainsFullScreenElementChanged(CoreWebView2 sender, object args)
    {
        // Raised when the page enters or leaves full-screen content, for example a video or game
        // element.
        bool contenidoEnFullscreen = sender.ContainsFullScreenElement;
        CambiarSoloWebViewFullscreen(contenidoEnFullscreen);
    }

    // --- Transición solo del WebView ---
    private void CambiarSoloWebViewFullscreen(bool activar)
    {
        // Repeated events with an unchanged state return early, so the animation never restarts
        // for nothing.
        if (activar == _isFullscreen) return;
        _isFullscreen = activar;

        // Animación solo para la barra
        var storyboard = new Microsoft.UI.Xaml.Media.Animation.Storyboard();
        // Animates the bar between 0 and its XAML height of 42; the held end value of 0 is where
        // the next showing animation starts from.
        var heightAnim = new Microsoft.UI.Xaml.Media.Animation.DoubleAnimation
        {
            To = activar ? 0 : 42,
            Duration = TimeSpan.FromMilliseconds(200),
            EnableDependentAnimation = true,
            EasingFunction = new Microsoft.UI.Xaml.Media.Animation.ExponentialEase
            {
                EasingMode = Microsoft.UI.Xaml.Media.Animation.EasingMode.EaseOut
            }
        };
        Microsoft.UI.Xaml.Media.Animation.Storyboard.SetTarget(heightAnim, TopBar);
        Microsoft.UI.Xaml.Media.Animation.Storyboard.SetTargetProperty(heightAnim, "Height");
        storyboard.Children.Add(heightAnim);
        storyboard.Begin();

        // Ocultar/mostrar barra instantáneamente
        TopBar.Visibility = activar ? Visibility.Collapsed : Visibility.Visible;
    }

    // --- Alterna la pantalla completa de la ventana principal ---
    private void ActivarPantallaCompleta(bool activar)
    {
        // Switches the main window's AppWindow presenter; on this page it is only ever called with
        // false, to return to the default presenter.
        try
        {
            // Solo afecta a la ventana principal
            var window = App.MainAppWindow;
            // Does nothing while the main window has not been created.
            if (window == null) return;

            // Obtiene el handle nativo de la ventana
            IntPtr hWnd = WinRT.Interop.WindowNative.GetWindowHandle(window);

            // Convierte el handle en un WindowId (necesario para AppWindow)
            var windowId = Microsoft.UI.Win32Interop.GetWindowIdFromWindow(hWnd);

            // Obtiene el AppWindow
            var appWindow = AppWindow.GetFromWindowId(windowId);

            // Cambia el modo de presentación
            appWindow.SetPresenter(activar
                ? AppWindowPresenterKind.FullScreen
                : AppWindowPresenterKind.Default);
        }
        catch (Exception ex)
        {
            // Errors are only written to debug output, so a failed presenter change leaves the
            // window as it is.
            System.Diagnostics.Debug.WriteLine("⚠️ Error al alternar pantalla completa: " + ex.Message);
        }
    }

    // =========================================================
    // INICIALIZACIÓN DE WEBVIEW2 CON MODO PANTALLA COMPLETA
    // =========================================================
    private async Task InicializarWebViewAsync()
    {
        try
        {
            // The core must exist before its settings, events and scripts can be touched below.
            await LunaWebView.EnsureCoreWebView2Async();
            WebViewManager.Register(LunaWebView);

            var core = LunaWebView.CoreWebView2;

            // Permite entrar en fullscreen del WebView sin cambiar la ventana
            core.ContainsFullScreenElementChanged += CoreWebView2_ContainsFullScreenElementChanged;
            LunaWebView.NavigationStarting += LunaWebView_NavigationStarting;
            LunaWebView.NavigationCompleted += LunaWebView_NavigationCompleted;

            // Intercepta window.open() para las URLs de juego
            core.NewWindowRequested += (sender, args) =>
            {
                // Only play URLs are taken over; other window.open requests are left to the
                // WebView's default handling.
                var url = args.Uri;

                // Si esto es un /play directo, abrimos externamente y evitamos crear nueva ventana
                if (IsLunaPlayUrl(url))
                {
                    try { OpenExternal(url); } catch { }
                    // Handled stops the WebView from opening its own window for this request.
                    args.Handled = true;
                    return;
                }
            };

            // Must be on for the injected script's postMessage calls to reach WebMessageReceived.
            core.Settings.IsWebMessageEnabled = true;

            // =========================================================
            // 🧠 Script que se ejecuta en cada página (para overrides de juegos)
            // =========================================================
            var scriptAntesDeCrearDocumento = @"
(function(){
  const isGameTile = (el) => {
    return el && el.getAttribute && el.getAttribute('data-test-id') === 'game_tile';
  };

  const extractGameId = (el) => {
    try {
      const id = el.id || '';
      if (!id) return null;
      // ejemplo: 'game_tile_vertical_amzn1.adg.product.9b52de6f...'
      const parts = id.split('.');
      const last = parts[parts.length - 1];
      return last || null;
    } catch { return null; }
  };

  const openExternal = (url) => {
    try { window.chrome?.webview?.postMessage({ type: 'lunaPlay', url }); } catch(e){}
  };

  document.addEventListener('click', function(ev){
    let el = ev.target;
    while (el && el !== document && !isGameTile(el)) el = el.parentNode;
    if (isGameTile(el)) {
      const gid = extractGameId(el);
      if (gid) {
        // construimos la URL de juego
        const full = 'https://luna.amazon.es/play/' + gid;
        ev.preventDefault();
        ev.stopPropagation();
        openExternal(full);
        return false;
      }
    }
  }, true);
})();
";
            // Registrar antes de la navegación principal
            await core.AddScriptToExecuteOnDocumentCreatedAsync(scriptAntesDeCrearDocumento);

            // The click listener is registered in the capture phase, so it sees tile clicks before
            // the page's own handlers and can cancel them. It walks up the parents to the nearest
            // element whose data-test-id is game_tile, takes the part of its id after the last dot
            // as the game id, and posts a lunaPlay message with the built play URL.
            core.Settings.IsWebMessageEnabled = true;

            // Maneja mensajes recibidos desde JavaScript (window.chrome.webview.postMessage)
            core.WebMessageReceived += (sender, args) =>
            {
                try
                {
                    // The script posts an object, so WebMessageAsJson arrives as a JSON object
                    // with type and url fields.
                    var rawJson = args.WebMessageAsJson;
                    using var doc = System.Text.Json.JsonDocument.Parse(rawJson);
                    var root = doc.RootElement;

                    // Messages that are not objects, have another type or lack a url are ignored
                    // without error.
                    if (root.ValueKind == System.Text.Json.JsonValueKind.Object
                        && root.TryGetProperty("type", out var typeProp)
                        && typeProp.GetString() == "lunaPlay"
                        && root.TryGetProperty("url", out var urlProp))
                    {
                        var url = urlProp.GetString();
                        if (!string.IsNullOrWhiteSpace(url))
                        {
                            // Abre la URL en la ventana nueva
                            var window = new LandaBex.Views.Popups.LunaGameWindow(url);
                            // Each valid message opens a separate game window; nothing here stops
                            // two clicks from opening two windows.
                            window.Activate();
                            // Minimiza la ventana principal para evitar ventanas superpuestas
                            App.MainAppWindow?.Minimize();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Malformed JSON or a failure while opening the window is only logged, so the
                    // storefront page keeps working.
                    System.Diagnostics.Debug.WriteLine("❌ Error al procesar WebMessage: " + ex.Message);
                }
            };

            // =========================================================
            // Navegación
            // =========================================================
            WebViewManager.Register(LunaWebView);
            // Source is set last, so every handler and the injected script are in place before the
            // first page loads.
            LunaWebView.Source = new Uri(LunaUrl);
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine("❌ Error al inicializar WebView2: " + ex.Message);
        }
    }
}
