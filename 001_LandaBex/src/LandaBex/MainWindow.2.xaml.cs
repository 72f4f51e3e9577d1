/*
 * Main launcher window: it sets up the window frame, restores a saved login, starts the torrent
 * service, dock bars, update check, side panels, tray icon and community-news polling, and then
 * shows the what's-new popup once. The close button's behaviour depends on the CloseBehavior
 * setting, and a real close stops the news service and torrents before closing the window. A
 * Google login or a restored session is written to the shared Session object, and the sidebar
 * buttons are enabled only while a user is logged in. Other pages reach this window through
 * Instance to update the news badge, sidebar visibility and dock bars.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Threading.Tasks;
using CommunityToolkit.WinUI.Extensions;
using LandaBex.Domain.Comunidad;
using LandaBex.Domain.Users;
using LandaBex.Helpers;
using LandaBex.Helpers.Converters;
using LandaBex.Helpers.GoogleAuth;
using LandaBex.Helpers.MainWindow;
using LandaBex.Helpers.Tray;
using LandaBex.Services;
using LandaBex.Services.Api;
using LandaBex.Services.Comunidad;
using LandaBex.Views.Panels;
using LandaBex.Views.Popups;
using InutilDock;
using InutilDock.Helpers;
using InutilDock.Models;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using WinIU3_Dalletro_Launcher;
using WinIU3_Dalletro_Launcher.Helpers.Auth;
using WinIU3_Dalletro_Launcher.Services;
using WinIU3_Dalletro_Launcher.Helpers.Cache;
using WinUIEx;
using Color = Windows.UI.Color;
using Point = Windows.Foundation.Point;


namespace LandaBex;

public sealed partial class MainWindow : WindowEx
{
    /// <summary>
    /// Set in the constructor right after InitializeComponent, so it is null until the first window
    /// is built and refers to the most recently constructed window.
    /// </summary>
    public static MainWindow Instance { get; private set; }
    private BarraIconos barraIconos;

    /// <summary>
    /// Running total shown on the community badge; the IncrementarPostsNuevos overloads raise it
    /// and LimpiarPostsNuevos resets it to zero.
    /// </summary>
    private int _newPostsCount = 0;
    /// <summary>
    /// Set to true in MostrarPopupLogin and cleared in OcultarPopupLogin.
    /// </summary>
    private bool _popupVisible = false;
    /// <summary>
    /// Static, so every MainWindow shares it; created in InicializarPanels (or in Profile_Tapped if
    /// still null) and reused so its loaded profile survives navigation.
    /// </summary>
    private static ConfigPanel _configPanel;
    /// <summary>
    /// Shares _configPanel's lifetime; VoipPanel exposes this one instance, which
    /// Sidebar_VoipChanels_Click shows.
    /// </summary>
    private static VoipPanel _voipPanel;
    public VoipPanel VoipPanel
    {
        get { return _voipPanel; }
    }
    /// <summary>
    /// Stops MostrarLastUpdatesSiTocaAsync from starting a second popup while one is pending; its
    /// finally block always resets it.
    /// </summary>
    private bool _isShowingLastUpdates;
    private ComunidadNovedadesService? _comunidadNovedadesService;
    /// <summary>
    /// Once true, Close_Click returns at once and skips the close-behaviour logic; only
    /// CerrarAplicacionDeVerdad sets it.
    /// </summary>
    private bool _forzarCierre;
    /// <summary>
    /// Keeps a second close dialog from opening if the close button is clicked again while the
    /// first is still open.
    /// </summary>
    private bool _mostrandoDialogoCierre;
    /// <summary>
    /// Becomes true once the popup is known to have been seen, so later checks return before
    /// reading settings.
    /// </summary>
    private bool _lastUpdatesPopupChecked;
    /// <summary>
    /// Ensures InicializarIcono registers the tray icon only once.
    /// </summary>
    private bool _trayInicializado;
    

    /// <summary>
    /// InitializeComponent must run before any named element is touched, and Instance is published
    /// before the other steps so code they reach can already use it. The session check, update
    /// check and popup are not awaited and continue after the constructor returns. A synchronous
    /// exception from any step is shown in a message box and the remaining steps are skipped.
    /// </summary>
    public MainWindow()
    {
        try
        {
            this.InitializeComponent();

            Instance = this; // ✅ Aquí se asigna la instancia para acceder desde otros páginas/controles
            
            TB_TituloLauncher.Text = "Inutil Launcher v" + GetVersion();
            CrearAparenciaForm();
            AplicarSidebarDesdeSettings();

            MainContentFrame.Navigate(typeof(VistaInicial));
            // Runs synchronously up to its first await; the rest of the session restore finishes
            // later on the UI thread.
            ComprobarSesionGuardada().GetAwaiter();
            ImageCacheHelper.CopiarIconosPlataformas();

            IniciarTorrents();
            LanzarBarraIconos();
            _ = ComprobarActualizacionAsync();
            InicializarPanels();
            InicializarIcono();
            InicializarComunidadNovedades();
            // Waits a fixed time first so the window has a XamlRoot before the dialog is created.
            _ = LanzarPopupLastUpdatesCuandoLaVentanaEsteListaAsync();
        }
        catch (Exception ex)
        {
            System.Windows.Forms.MessageBox.Show(ex.Message);
        }
    }
    /// <summary>
    /// Created at start-up so the profile load starts in the background; the returned task is not
    /// awaited.
    /// </summary>
    private void InicializarPanels()
    {
        _configPanel = new ConfigPanel();
        _ = _configPanel.CargarPerfilUsuarioAsync();
        _voipPanel = new VoipPanel();
    }

    /// <summary>
    /// Falls back to CloseBehavior.Ask when settings or the value is null. With MinimizeToTray the
    /// window is only hidden and the torrents and polling keep running; the tray icon's exit action
    /// then does the real close. Because this is async void, exceptions are caught and logged here.
    /// </summary>
    private async void Close_Click(object sender, RoutedEventArgs e)
    {
        if (_forzarCierre)
        {
            return;
        }

        try
        {
            var settings = SettingsManager.Settings;
            var behavior = settings?.CloseBehavior ?? CloseBehavior.Ask;

            switch (behavior)
            {
                case CloseBehavior.CloseAutomatically:
                    EjecutarTareasDeCierre();
                    break;

                case CloseBehavior.MinimizeToTray:
                    MinimizarAIcono();
                    break;

                case CloseBehavior.Ask:
                    // Ignores repeated clicks while the dialog from an earlier click is still
                    // open.
                    if (_mostrandoDialogoCierre)
                    {
                        return;
                    }

                    _mostrandoDialogoCierre = true;
                    // The finally block resets the flag even if the dialog throws, so the close
                    // button does not stay blocked.
                    try
                    {
                        await MostrarDialogoCierreAsync();
                    }
                    finally
                    {
                        _mostrandoDialogoCierre = false;
                    }
                    break;
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"❌ Error al gestionar cierre: {ex.Message}");
        }
    }
    /// <summary>
    /// Cancel returns ContentDialogResult.None, which matches neither branch, so the window stays
    /// as it is. XamlRoot has to be set before ShowAsync for a dialog hosted in a desktop window.
    /// </summary>
    private async Task MostrarDialogoCierreAsync()
    {
        var dialog = new ContentDialog
        {
            Title = "Cerrar Inutil Launcher",
            Content = "¿Qué quieres hacer al pulsar cerrar?",
            PrimaryButtonText = "Cerrar",
            SecondaryButtonText = "Minimizar a icono",
            CloseButtonText = "Cancelar"
        };

        dialog.XamlRoot = this.Content.XamlRoot;

        var result = await dialog.ShowAsync();

        if (result == ContentDialogResult.Primary)
        {
            CerrarAplicacionDeVerdad();
        }
        else if (result == ContentDialogResult.Secondary)
        {
            MinimizarAIcono();
        }
    }
    /// <summary>
    /// Sets the flag before closing so a Close_Click arriving during shutdown takes the early
    /// return instead of asking again.
    /// </summary>
    private void CerrarAplicacionDeVerdad()
    {
        _forzarCierre = true;
        EjecutarTareasDeCierre();
    }

    /// <summary>
    /// Stops the community polling, waits for all torrents to stop, and only then closes the
    /// window. If any step throws, the error is logged and the window stays open.
    /// </summary>
    private async void EjecutarTareasDeCierre()
    {
        try
        {
            _comunidadNovedadesService?.Stop();
            await TorrentService.PararTodoAsync();
            Close();
        }
        catch (Exception ex)
        {
            Console.WriteLine("❌ Error al cerrar recursos: " + ex.Message);
        }
    }
    /// <summary>
    /// Only hides the window; the tray icon's open action brings it back through Activate and
    /// BringToFront.
    /// </summary>
    private void MinimizarAIcono()
    {
        this.Hide();
    }
    /// <summary>
    /// The handler is attached before Start, so the first detection is not missed. It uses the
    /// bundled icon by default and switches to the author's cached avatar only when both the avatar
    /// URL and gamertag are present and a local path comes back. It then raises a toast and adds
    /// TotalNuevos to the badge.
    /// </summary>
    private void InicializarComunidadNovedades()
    {
        _comunidadNovedadesService = new ComunidadNovedadesService();

        _comunidadNovedadesService.OnNovedadesDetectadas += async (ComunidadNovedadesDto novedades) =>
        {
            var icono = Path.Combine(AppContext.BaseDirectory, "Assets/Icons/InutilInside.ico");

            if (!string.IsNullOrWhiteSpace(novedades.UltimoAutorAvatarUrl) &&
                !string.IsNullOrWhiteSpace(novedades.UltimoAutorGamertag))
            {
                var localAvatar = await ObtenerAvatarLocalAsync(
                    novedades.UltimoAutorAvatarUrl,
                    novedades.UltimoAutorGamertag
                );

                if (!string.IsNullOrWhiteSpace(localAvatar))
                    icono = localAvatar;
            }

            WindowsToastHelper.Enviar(
                "Inutil Launcher",
                $"{novedades.UltimoAutorGamertag} ha comentado en la comunidad.",
                icono
            );

            IncrementarPostsNuevos(novedades.TotalNuevos);
        };

        _comunidadNovedadesService.Start();
    }
    /// <summary>
    /// The 1.5-second delay gives the window time to build its visual tree; any error is logged
    /// rather than left in the discarded task.
    /// </summary>
    private async Task LanzarPopupLastUpdatesCuandoLaVentanaEsteListaAsync()
    {
        try
        {
            await Task.Delay(1500);
            await MostrarLastUpdatesSiTocaAsync();
        }
        catch (Exception ex)
        {
            Console.WriteLine("❌ Error lanzando popup de LastUpdates: " + ex.Message);
        }
    }
    /// <summary>
    /// Returns early if already checked or showing, or if settings are missing (without marking the
    /// check done); if the popup was seen before, it marks the check done and returns. It then
    /// polls for a XamlRoot up to 20 times, 250 ms apart (about 5 seconds). The seen flag is saved
    /// only after the dialog was really shown, so a failed attempt can be retried on a later call.
    /// </summary>
    private async Task MostrarLastUpdatesSiTocaAsync()
    {
        if (_lastUpdatesPopupChecked || _isShowingLastUpdates)
            return;

        try
        {
            var settings = SettingsManager.Settings;
            if (settings == null)
                return;

            if (settings.LastUpdatesPopupSeen)
            {
                _lastUpdatesPopupChecked = true;
                return;
            }

            _isShowingLastUpdates = true;

            for (int i = 0; i < 20; i++)
            {
                if (Content?.XamlRoot != null)
                {
                    break;
                }

                await Task.Delay(250);
            }

            if (Content?.XamlRoot == null)
                return;

            var popup = new Views.Popups.LastUpdates(GetVersion(), true)
            {
                XamlRoot = Content.XamlRoot
            };

            var mostrado = await MostrarDialogCuandoSePuedaAsync(popup);
            if (!mostrado)
                return;

            settings.LastUpdatesPopupSeen = true;
            SettingsManager.Save(settings);
            _lastUpdatesPopupChecked = true;
        }
        catch (Exception ex)
        {
            Console.WriteLine("❌ Error mostrando LastUpdates: " + ex.Message);
        }
        finally
        {
            _isShowingLastUpdates = false;
        }
    }
    /// <summary>
    /// WinUI allows only one ContentDialog open at a time, so ShowAsync fails while another dialog
    /// is open; this retries up to 20 times, 500 ms apart (about 10 seconds), and returns false if
    /// the dialog never opens. It returns true once the dialog has closed, whatever button was
    /// pressed. Other exceptions reach the caller, which logs them.
    /// </summary>
    private async Task<bool> MostrarDialogCuandoSePuedaAsync(ContentDialog dialog)
    {
        for (int i = 0; i < 20; i++)
        {
            try
            {
                await dialog.ShowAsync();
                return true;
            }
            catch (System.Runtime.InteropServices.COMException ex)
                when (ex.Message.Contains("Another dialog is already open", StringComparison.OrdinalIgnoreCase)
                      || ex.Message.Contains("single ContentDialog", StringComparison.OrdinalIgnoreCase))
            {
                await Task.Delay(500);
            }
        }

        return false;
    }
    private void CommunityBadge_Click(object sender, RoutedEventArgs e)
    {
        MainContentFrame.Navigate(typeof(Views.Panels.ComunidadView));
        LimpiarPostsNuevos();
    }

    /// <summary>
    /// Caches avatars under LocalApplicationData\InutilLauncher\cache\avatars, named by the
    /// gamertag with invalid file-name characters removed, e.g. "Gamer:01?" becomes "Gamer01.png".
    /// An existing file is reused without downloading, so a new avatar for the same gamertag is not
    /// fetched. Any failure returns null and the caller keeps the default icon.
    /// </summary>
    private async Task<string?> ObtenerAvatarLocalAsync(string avatarUrl, string gamertag)
    {
        try
        {
            var cacheFolder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "InutilLauncher",
                "cache",
                "avatars"
            );

            Directory.CreateDirectory(cacheFolder);

            var safeName = string.Concat(
                gamertag.Where(c => !Path.GetInvalidFileNameChars().Contains(c))
            );

            // A gamertag made only of invalid characters leaves an empty name, so no file is
            // written.
            if (string.IsNullOrWhiteSpace(safeName))
                return null;

            // Always saved with a .png extension, whatever format the server returns.
            var localPath = Path.Combine(cacheFolder, safeName + ".png");

            if (File.Exists(localPath))
                return localPath;

            using var http = new HttpClient();
            var bytes = await http.GetByteArrayAsync(avatarUrl);
            await File.WriteAllBytesAsync(localPath, bytes);

            return localPath;
        }
        catch
        {
            return null;
        }
    }
    /// <summary>
    /// Adds to the running total, e.g. 3 and then 2 shows "5"; the badge becomes visible even when
    /// cantidad is 0.
    /// </summary>
    public void IncrementarPostsNuevos(int cantidad)
    {
        _newPostsCount += cantidad;
        TB_NewPostsCount.Text = _newPostsCount.ToString();
        BD_NewPosts.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Changes only the badge's visibility; the count and its text stay as they are.
    /// </summary>
    public void MostrarIconoNewPost(bool mostrar)
    {
        BD_NewPosts.Visibility = mostrar ? Visibility.Visible : Visibility.Collapsed;
    }
    public void IncrementarPostsNuevos()
    {
        _newPostsCount++;
        TB_NewPostsCount.Text = _newPostsCount.ToString();
        BD_NewPosts.Visibility = Visibility.Visible;
    }


    /// <summary>
    /// Called when the user opens the community view from the badge or the sidebar.
    /// </summary>
    public void LimpiarPostsNuevos()
    {
        _newPostsCount = 0;
        TB_NewPostsCount.Text = "0";
        BD_NewPosts.Visibility = Visibility.Collapsed;
    }


    /// <summary>
    /// The open action activates and restores the window. The exit action is queued on the window's
    /// DispatcherQueue so the real close runs on the UI thread. The icon path is relative here,
    /// while the toast icon is built from AppContext.BaseDirectory.
    /// </summary>
    private void InicializarIcono()
    {
        if (_trayInicializado)
            return;

        TrayIconNativeHelper.Initialize(
            Path.Combine("Assets", "Icons", "InutilInside.ico"),
            "Inutil Launcher",
            () =>
            {
                this.Activate();
                BringToFront();
            },
            () =>
            {
                DispatcherQueue.TryEnqueue(() =>
                {
                    CerrarAplicacionDeVerdad();
                });
            }
        );

        _trayInicializado = true;
    }

    /// <summary>
    /// Expects SettingsManager.Settings to be loaded already; the download root is set before
    /// InicializarAsync so the service starts with the configured folder.
    /// </summary>
    public async void IniciarTorrents()
    {
        var _settings = SettingsManager.Settings;
        TorrentPaths.DownloadsRoot = _settings.TorrentDownloadFolder;
        await TorrentService.InicializarAsync();
    }

    /// <summary>
    /// Hides the system title bar and extends content into it, so TopBar acts as the drag area
    /// through WindowHelper.EnableDrag; the window is then sized to 1550×950 and centred.
    /// </summary>
    private async void CrearAparenciaForm()
    {
        this.IsTitleBarVisible = false;
        this.AppWindow.TitleBar.ExtendsContentIntoTitleBar = true;
        WindowHelper.EnableDrag(this, TopBar);

        this.SystemBackdrop = new Microsoft.UI.Xaml.Media.MicaBackdrop();
        this.AppWindow.Title = "Inutil Launcher";
        this.SetIcon(Path.Combine("Assets\\Icons\\InutilInside.ico"));
        this.Width = 1550;
        this.Height = 950;
        this.CenterOnScreen();
        QuitarOpcionesWindowsBarraTitulo();
    }
    private void QuitarOpcionesWindowsBarraTitulo()
    {
    }
    /// <summary>
    /// Activate gives the window focus; the native ShowWindow call is what returns a minimized
    /// window to its normal size.
    /// </summary>
    private void BringToFront()
    {
        this.Activate();
        IntPtr hwnd = WinRT.Interop.WindowNative.GetWindowHandle(this);
        Win32Interop.ShowWindow(hwnd, 9); // SW_RESTORE - restaura si está minimizada
    }

    private void Minimize_Click(object sender, RoutedEventArgs e) => this.Minimize();
    /// <summary>
    /// Toggles between maximized and restored; if the presenter is not an OverlappedPresenter,
    /// nothing happens.
    /// </summary>
    private void Maximize_Click(object sender, RoutedEventArgs e)
    {
        var presenter = this.AppWindow.Presenter as OverlappedPresenter;
        if (presenter != null)
        {
            if (presenter.State == OverlappedPresenterState.Maximized)
                presenter.Restore();
            else
                presenter.Maximize();
        }
    }
    private void Hide_Click(object sender, RoutedEventArgs e)
    {
        this.Hide();
    }

  

    /// <summary>
    /// With no stored session, shows the login button and disables the sidebar. Otherwise it
    /// rebuilds the user from the stored fields, publishes it and the token to Session, and updates
    /// the UI. The stored token is used as it is; it is not checked again here.
    /// </summary>
    public async Task ComprobarSesionGuardada()
    {
        var ses = LoginSessionManager.CargarSesion();
        if (ses == null)
        {
            BT_Login.Visibility = Visibility.Visible;
            UserInfoPanel.Visibility = Visibility.Collapsed;
            ActualizarEstadoSidebar(false);
            return;
        }

        var dto = new UserInfoDto
        {
            Nombre = ses.Nombre,
            Email = ses.Email,
            Gamertag = ses.Gamertag,
            ImagenBase64 = ses.ImagenBase64
        };
        LauncherSettings s = SettingsManager.Settings;


        // Sincroniza todo
        WinIU3_Dalletro_Launcher.Services.Info.Session.Usuario = dto;
        WinIU3_Dalletro_Launcher.Services.Info.Session.Token = ses.Token;
        await ActualizarUIYGuardarSesionAsync(dto, ses.Token);
    }

    private void BT_Login_Click(object sender, RoutedEventArgs e)
    {
        MostrarPopupLogin(sender as FrameworkElement);
    }

    /// <summary>
    /// Aligns the popup's right edge with the target's right edge and puts its bottom 10 px above
    /// the target. Example: a target at x=100 that is 40 wide gives 100 − (220 − 40) = −80; at
    /// y=800 it gives 800 − 150 − 10 = 640. The slide-up runs only when the child is a Border with
    /// a TranslateTransform.
    /// </summary>
    private void MostrarPopupLogin(FrameworkElement target)
    {
        _popupVisible = true;

        var transform = target.TransformToVisual(null);
        Point point = transform.TransformPoint(new Point(0, 0));

        double popupWidth = 220;
        double popupHeight = 150;

        LoginPopup.HorizontalOffset = point.X - (popupWidth - target.ActualWidth);
        LoginPopup.VerticalOffset = point.Y - popupHeight - 10;
        LoginPopup.IsOpen = true;

        // 👇 Animación tipo fade-in desde abajo (en Y)
        if (LoginPopup.Child is Border border &&
            border.RenderTransform is TranslateTransform transformPopup)
        {
            DoubleAnimation animation = new DoubleAnimation
            {
                From = 20,
                To = 0,
                Duration = TimeSpan.FromMilliseconds(200),
                EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut }
            };

            Storyboard storyboard = new Storyboard();
            Storyboard.SetTarget(animation, transformPopup);
            Storyboard.SetTargetProperty(animation, "Y");
            storyboard.Children.Add(animation);
            storyboard.Begin();
        }
    }

    /// <summary>
    /// BTN_Comunidad and BTN_Emulator are not changed here, so their enabled state does not depend
    /// on login.
    /// </summary>
    private void ActualizarEstadoSidebar(bool logueado)
    {
        // Botones accesibles tras login
        BTN_Home.IsEnabled = logueado;
        BTN_Servers.IsEnabled = logueado;
        BTN_Steam.IsEnabled = logueado;
        BTN_Epic.IsEnabled = logueado;
        BTN_Luna.IsEnabled = logueado;
        BTN_PCGames.IsEnabled = logueado;
        BTN_Torrent.IsEnabled = logueado;
        BTN_TV.IsEnabled = logueado;

        // El botón de login solo está activo sin sesión
        BT_Login.IsEnabled = !logueado;
    }

    private void OcultarPopupLogin()
    {
        _popupVisible = false;
        LoginPopup.IsOpen = false;
    }

    /// <summary>
    /// Gets a Google token and user, then looks the email up through the user API and keeps any
    /// non-null stored name, gamertag or image. A user without a gamertag is sent through the
    /// gamertag prompt, where null means cancelled. The session is saved with provider "Google"
    /// only after the UI and config panel are updated, and any error is logged.
    /// </summary>
    private async void BT_LoginGoogle_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            string? token = await GoogleAuthHelper.IniciarLoginGoogleAsync();
            if (string.IsNullOrEmpty(token)) return;
            var user = await GoogleAuthHelper.ObtenerUsuarioDesdeApiAsync(token);
            if (user == null) return;

            var api = new UsuarioApiClient(new System.Net.Http.HttpClient());
            var usuarioReal = await api.ObtenerUsuarioPorEmailAsync(user.Email);

            if (usuarioReal != null)
            {
                user.Nombre = usuarioReal.Nombre ?? user.Nombre;
                user.Gamertag = usuarioReal.GamerTag ?? user.Gamertag;
                user.ImagenBase64 = usuarioReal.ImagenBase64 ?? user.ImagenBase64;
            }

            UserInfoDto dto;
            // ✅ Caso: Nuevo usuario que necesita gamertag
            if (user.RequiresGamertag || string.IsNullOrWhiteSpace(user.Gamertag))
            {
                dto = await GoogleAuthHelper.ProcesarUsuarioSinGamertagAsync(user, token, this);
                if (dto == null) return; // El usuario canceló
                await ActualizarUIYGuardarSesionAsync(dto, token);
            }
            else
            {
                dto = user;
                await ActualizarUIYGuardarSesionAsync(user, token);
            }

            // Refresca el panel de configuración si existe
            if (_configPanel != null)
            {
                await _configPanel.CargarPerfilUsuarioDesdeLogin();
            }

            LoginSessionManager.GuardarSesion(dto, token, "Google");
            Console.WriteLine($"✅ Sesión guardada correctamente para {dto.Nombre} ({dto.Email})");
        }
        catch (Exception ex)
        {
            Console.WriteLine("❌ Error en login Google: " + ex.Message);
        }
    }

    /// <summary>
    /// Updates only the in-memory Session and the UI; writing the session to disk is left to the
    /// caller (BT_LoginGoogle_Click calls LoginSessionManager.GuardarSesion). If ImagenBase64 is
    /// empty, the previous picture stays.
    /// </summary>
    private async Task ActualizarUIYGuardarSesionAsync(UserInfoDto user, string token)
    {
        WinIU3_Dalletro_Launcher.Services.Info.Session.Usuario = user;
        WinIU3_Dalletro_Launcher.Services.Info.Session.Token = token;

        if (!string.IsNullOrEmpty(user.ImagenBase64))
        {
            IMG_User.Source = await ImageConverter.ConvertirBase64AImagenAsync(user.ImagenBase64);
        }

        ActualizarEstadoSidebar(true);
        TB_UserName.Text = user.Gamertag ?? "Usuario";

        BT_Login.Visibility = Visibility.Collapsed;
        UserInfoPanel.Visibility = Visibility.Visible;
    }

    private void TB_UserName_PointerEntered(object sender, PointerRoutedEventArgs e)
    {
        TB_UserName.Foreground = new SolidColorBrush(Color.FromArgb(255, 170, 170, 170));
    }

    private void TB_UserName_PointerExited(object sender, PointerRoutedEventArgs e)
    {
        TB_UserName.Foreground = new SolidColorBrush(Microsoft.UI.Colors.White);
    }

    private void TB_UserName_Tapped(object sender, TappedRoutedEventArgs e)
    {
        TB_UserName.ContextFlyout?.ShowAt(TB_UserName);
    }

    /// <summary>
    /// Returns the window to the same state as the no-session branch of ComprobarSesionGuardada and
    /// clears the profile picture and name.
    /// </summary>
    private void LogoutMenu_Click(object sender, RoutedEventArgs e)
    {
        ActualizarEstadoSidebar(false);
        WinIU3_Dalletro_Launcher.Services.Info.Session.CerrarSesion();
        IMG_User.Source = null;
        TB_UserName.Text = string.Empty;
        UserInfoPanel.Visibility = Visibility.Collapsed;
        BT_Login.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Only closes the login popup.
    /// </summary>
    private void BT_LoginMicrosoft_Click(object sender, RoutedEventArgs e)
    {
        OcultarPopupLogin();
    }

    /// <summary>
    /// Public so settings screens can reapply it; this sets visibility only, and
    /// ActualizarEstadoSidebar controls the enabled state separately.
    /// </summary>
    public void AplicarSidebarDesdeSettings()
    {
        var s = SettingsManager.Settings;

        BTN_Home.Visibility = s.SidebarHome ? Visibility.Visible : Visibility.Collapsed;
        BTN_Comunidad.Visibility = s.SidebarComunidad ? Visibility.Visible : Visibility.Collapsed;
        BTN_Servers.Visibility = s.SidebarServers ? Visibility.Visible : Visibility.Collapsed;
        BTN_Steam.Visibility = s.SidebarSteam ? Visibility.Visible : Visibility.Collapsed;
        BTN_Epic.Visibility = s.SidebarEpic ? Visibility.Visible : Visibility.Collapsed;
        BTN_Luna.Visibility = s.SidebarLuna ? Visibility.Visible : Visibility.Collapsed;
        BTN_PCGames.Visibility = s.SidebarPCGames ? Visibility.Visible : Visibility.Collapsed;
        BTN_Torrent.Visibility = s.SidebarTorrent ? Visibility.Visible : Visibility.Collapsed;
        BTN_TV.Visibility = s.SidebarTV ? Visibility.Visible : Visibility.Collapsed;
        BTN_Emulator.Visibility = s.SidebarEmulator ? Visibility.Visible : Visibility.Collapsed;
    }

    private void Sidebar_Home_Click(object sender, RoutedEventArgs e)
    {
        MainContentFrame.Navigate(typeof(VistaInicial));
    }

    private void Sidebar_Comunidad_Click(object sender, RoutedEventArgs e)
    {
        MainContentFrame.Navigate(typeof(ComunidadView));
        LimpiarPostsNuevos();
    }


    private void Sidebar_Servers_Click(object sender, RoutedEventArgs e)
    {
        MainContentFrame.Navigate(typeof(ServersPanel));
    }

    /// <summary>
    /// Assigns Content instead of calling Navigate, so the same cached panel instance is shown each
    /// time.
    /// </summary>
    private void Sidebar_VoipChanels_Click(object sender, RoutedEventArgs e)
    {
        if (_voipPanel == null)
            _voipPanel = new VoipPanel();

        MainContentFrame.Content = _voipPanel;
    }

    private void Sidebar_Steam_Click(object sender, RoutedEventArgs e)
    {
        MainContentFrame.Navigate(typeof(SteamPanel));
    }

    private void Sidebar_Epic_Click(object sender, RoutedEventArgs e)
    {
        MainContentFrame.Navigate(typeof(EpicGamesPanel));
    }


    private void Sidebar_TV_Click(object sender, RoutedEventArgs e)
    {
        MainContentFrame.Navigate(typeof(TvPanel));
    }
    private void Sidebar_Emulador_Click(object sender, RoutedEventArgs e)
    {
        MainContentFrame.Navigate(typeof(EmulatorPanel));
    }
    private void Sidebar_PCGames_Click(object sender, RoutedEventArgs e)
    {
        MainContentFrame.Navigate(typeof(PCGamePanel));
    }

    private void Sidebar_Luna_Click(object sender, RoutedEventArgs e)
    {
        MainContentFrame.Navigate(typeof(LunaPanel));
    }

    private void Sidebar_Torrent_Click(object sender, RoutedEventArgs e)
    {
        MainContentFrame.Navigate(typeof(TorrentsPanel));
    }

    /// <summary>
    /// Contains no await, so it navigates synchronously and returns a completed task.
    /// </summary>
    public async Task IrATorrents()
    {
        MainContentFrame.Navigate(typeof(TorrentsPanel));
    }



    /// <summary>
    /// Like the VoIP button, it shows the shared cached panel instead of navigating to a new page.
    /// </summary>
    private void Profile_Tapped(object sender, TappedRoutedEventArgs e)
    {
        if (_configPanel == null)
            _configPanel = new ConfigPanel();
        MainContentFrame.Content = _configPanel;
    }

    /// <summary>
    /// When the dock is disabled, closes and forgets every active bar. When it is enabled, it
    /// builds bar configs from the settings, and with fullscreen hiding on it subscribes hide and
    /// show handlers and calls Start(500); otherwise it stops the fullscreen watcher.
    /// </summary>
    private void LanzarBarraIconos()
    {
        var _settings = SettingsManager.Settings;

        if (!_settings.DockEnabled)
        {
            DockManager.BarrasActivas.ForEach(b => b.Close());
            DockManager.BarrasActivas.Clear();
        }
        else
        {
            var configs = DockConfigBuilder.FromLauncherSettings();
            DockManager.Inicializar(configs);

            if (_settings.OcultarDockEnFullscreen)
            {
                FullscreenHideHelper.OnFullscreenDetected += () =>
                {
                    foreach (var barra in DockManager.BarrasActivas)
                        barra.Hide(); // Oculta visualmente
                };

                FullscreenHideHelper.OnFullscreenExit += () =>
                {
                    foreach (var barra in DockManager.BarrasActivas)
                        barra.Show(); // Vuelve a mostrar
                };

                FullscreenHideHelper.Start(500);
            }
            else
            {
                FullscreenHideHelper.Stop();
            }
        }
    }
    /// <summary>
    /// Same dock rebuild as LanzarBarraIconos, but it leaves the fullscreen watcher and its
    /// handlers as they are.
    /// </summary>
    public void ActualizarDockDesdeSettings()
    {
        var _settings = SettingsManager.Settings;

        if (!_settings.DockEnabled)
        {
            DockManager.BarrasActivas.ForEach(b => b.Close());
            DockManager.BarrasActivas.Clear();
        }
        else
        {
            var configs = DockConfigBuilder.FromLauncherSettings();
            DockManager.Inicializar(configs); // esto regenera
        }
    }

    /// <summary>
    /// Downloads the published version text, trims it and compares it with the build version. If
    /// the remote version is newer, it shows the update panel and starts TB_UpdateText's
    /// BlinkStoryboard, re-targeted to the text's Opacity. On any error it logs and the panel stays
    /// hidden.
    /// </summary>
    private async Task ComprobarActualizacionAsync()
    {
        try
        {
            using var client = new HttpClient();

            string txt = await client.GetStringAsync("https://launcher-updates.example/files/LauncherVersion.txt");

            string regex = txt;
            string version = regex.Trim();

            string localVersion = GetVersion(); // tu versión del build actual

            if (EsVersionMayor(version, localVersion))
            {
                UpdatePanel.Visibility = Visibility.Visible;
                var resources = TB_UpdateText.Resources;
                var storyboard = resources["BlinkStoryboard"] as Storyboard;
                Storyboard.SetTarget(storyboard.Children[0], TB_UpdateText);
                Storyboard.SetTargetProperty(storyboard.Children[0], "Opacity");
                storyboard.Begin();

            }
        }
        catch (Exception ex)
        {
            Console.WriteLine("Error comprobando actualización: " + ex.Message);
        }
    }
    public static string GetVersion()
    {
        var v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
        return v != null ? $"{v.Major}.{v.Minor}.{v.Build}" : "1.0.0";
    }

    /// <summary>
    /// Compares with System.Version: remote "2.4.0" against local "2.3.1" gives true, and equal
    /// strings give false. A missing part counts as lower, so remote "2.4" against local "2.4.0" is
    /// false. Any unparsable string gives false.
    /// </summary>
    private bool EsVersionMayor(string remota, string local)
    {
        try
        {
            var v1 = new Version(local);
            var v2 = new Version(remota);
            return v2 > v1;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Clears LastUpdatesPopupSeen first, so the what's-new popup shows again after the new version
    /// is installed. It downloads the installer into the temp folder (replacing any earlier copy),
    /// starts it through the shell and exits the app. On failure the button is enabled again and
    /// its label restored.
    /// </summary>
    private async void BT_Update_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            var settings = SettingsManager.Settings;
            if (settings != null)
            {
                settings.LastUpdatesPopupSeen = false;
                SettingsManager.Save(settings);
            }

            string url = "https://launcher-updates.example/files/InutilLauncherSetup.exe";
            string tempPath = Path.Combine(Path.GetTempPath(), "InutilLauncherSetup.exe");

            BT_Update.IsEnabled = false;
            BT_Update.Content = "Descargando...";

            using (HttpClient client = new HttpClient())
            {
                byte[] data = await client.GetByteArrayAsync(url);
                await File.WriteAllBytesAsync(tempPath, data);

                Console.WriteLine("⬇ Instalador descargado en " + tempPath);

                Process.Start(new ProcessStartInfo
                {
                    FileName = tempPath,
                    UseShellExecute = true
                });

                Application.Current.Exit(); // Cerrar el launcher
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine("❌ Error actualizando: " + ex.Message);
            BT_Update.IsEnabled = true;
            BT_Update.Content = "Actualizar";
        }
    }
}
