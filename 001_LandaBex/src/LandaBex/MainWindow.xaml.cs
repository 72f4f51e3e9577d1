/*
 * Hosts the launcher's main window: at startup it builds the custom title bar, the sidebar, the
 * tray icon, the dock bars and the background services, and it restores any saved login. The
 * sidebar and its buttons depend on the shared static Session and on SettingsManager.Settings;
 * both login flows and the saved-session check end in ActualizarUIYGuardarSesionAsync, which fills
 * Session and unlocks the sidebar. Closing can go three ways: it can be real, it can minimise to
 * the tray icon, or it can ask the user first. Every real close goes through
 * LiberarRecursosDeCierre, which a flag guards so the services are stopped only once. The "what's
 * new" dialog is shown once per version, and the update button clears the flag that records it.
 */
using System.Runtime.InteropServices;
using CommunityToolkit.WinUI.UI.Controls;
using LandaBex.Domain.Users;
using LandaBex.Helpers.GoogleAuth;
using LandaBex.Helpers.MainWindow;
using LandaBex.Helpers.Tray;
using LandaBex.Services;
using WinIU3_Dalletro_Launcher.Services.Info;
using WinIU3_Dalletro_Launcher.Views.Windows;
using InutilDock;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using WinIU3_Dalletro_Launcher.Helpers.Auth;
using Windows.ApplicationModel.Core;
using Windows.Services.Store;
using WinRT.Interop;
using WinUIEx;

namespace LandaBex
{
    public sealed partial class MainWindow : WindowEx
    {
        /// <summary>
        /// Instance of the dock bar type; nothing in this class assigns or reads it.
        /// </summary>
        private BarraIconos barraIconos;


        /// <summary>
        /// Set in the constructor right after InitializeComponent, so the rest of the app can reach
        /// the window even if a later startup step throws.
        /// </summary>
        public static MainWindow Instance { get; private set; }

        /// <summary>
        /// Running total for the community badge; it only grows until LimpiarPostsNuevos resets it
        /// to zero.
        /// </summary>
        private int _newPostsCount = 0;
        /// <summary>
        /// Static, so the one profile panel and the data it loaded outlive navigation;
        /// Profile_Tapped reuses it instead of creating a new one.
        /// </summary>
        private static Views.Panels.ConfigPanel _configPanel;
        private static Views.Panels.VoipPanel? _voipPanel;
        /// <summary>
        /// Tracks whether the window is shown or hidden to the tray;
        /// ToggleLauncherVisibilityFromCalmezo decides what to do from this value alone.
        /// </summary>
        private bool _launcherVisible = true;

        private bool _popupVisible = false;
        private bool _isShowingLastUpdates = false;
        private Services.Comunidad.ComunidadNovedadesService? _comunidadNovedadesService;
        private Services.Performance.GameOptimizationService? _gameOptimizationService;
        private Services.Performance.GpuFanCurveService? _gpuFanCurveService;
        private Views.Calmezo.CalmezoPanelWindow? _calmezoPanelWindow;

        /// <summary>
        /// Once true, Close_Click ignores further clicks, so a real close in progress can't reopen
        /// the close dialog or minimise the window.
        /// </summary>
        private bool _forzarCierre = false;
        /// <summary>
        /// Stops a second close dialog from opening while the first is still on screen.
        /// </summary>
        private bool _mostrandoDialogoCierre = false;
        /// <summary>
        /// Set only after the "what's new" popup has actually been shown or was already marked as
        /// seen, so a failed attempt can be retried.
        /// </summary>
        private bool _lastUpdatesPopupChecked = false;
        /// <summary>
        /// Makes LiberarRecursosDeCierre idempotent: the explicit close path and the Closed event
        /// both call it.
        /// </summary>
        private bool _recursosCierreLiberados = false;
        private bool _trayInicializado = false;

        public Views.Panels.VoipPanel? VoipPanel => _voipPanel;

        public MainWindow()
        {
            try
            {
                // Every step below runs in order inside one try, so a throw stops all later steps;
                // the async calls started with the discard run on without being awaited.
                InitializeComponent();

                Instance = this;

                Closed += MainWindow_Closed;
                TB_TituloLauncher.Text = "Inutil Launcher v" + GetVersion();
                CrearAparenciaForm();
                AplicarSidebarDesdeSettings();
                MainContentFrame.Navigate(typeof(Views.Panels.VistaInicial));
                // Not awaited, so the sidebar stays disabled until the stored session has been
                // checked and the token refreshed.
                _ = ComprobarSesionGuardada();
                WinIU3_Dalletro_Launcher.Helpers.Cache.ImageCacheHelper.CopiarIconosPlataformas();
                IniciarTorrents();
                LanzarBarraIconos();
                _ = ComprobarActualizacionAsync();
                InicializarPanels();
                InicializarIcono();
                InicializarComunidadNovedades();
                InicializarOptimizacionJuegos();
                AplicarModoGpuFanInicio();
                LanzarCalmezoSiCorresponde();
                Services.Games.PCGamesLibrarySyncService.StartBackgroundSync();
                // Starts last and waits on its own, so the popup never opens before the window and
                // its XamlRoot exist.
                _ = LanzarPopupLastUpdatesCuandoLaVentanaEsteListaAsync();
            }
            catch (Exception ex)
            {
                // Builds the full exception text, stack trace included, for the log file; the
                // message box shows only ex.Message.
                string fullError = ex.ToString();
                string errorLogPath = string.Empty;

                // If writing the log fails, errorLogPath stays empty and the message box below
                // leaves out the "details saved in" part.
                try
                {
                    string errorFolder = System.IO.Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                        "InutilLauncher");

                    System.IO.Directory.CreateDirectory(errorFolder);
                    errorLogPath = System.IO.Path.Combine(errorFolder, "startup-error.log");
                    System.IO.File.WriteAllText(errorLogPath, fullError);
                }
                catch
                {
                }

                System.Windows.Forms.MessageBox.Show(
                    string.IsNullOrWhiteSpace(errorLogPath)
                        ? "Error al iniciar Inutil Launcher:\n\n" + ex.Message
                        : "Error al iniciar Inutil Launcher:\n\n" + ex.Message + "\n\nDetalles guardados en:\n" + errorLogPath);
            }
        }
        /// <summary>
        /// Builds both panels eagerly so that later logins and the VoIP sidebar button find them
        /// ready; the profile load is started without waiting for it.
        /// </summary>
        private void InicializarPanels()
        {
            _configPanel = new Views.Panels.ConfigPanel();
            _ = _configPanel.CargarPerfilUsuarioAsync();
            _voipPanel = new Views.Panels.VoipPanel();
        }

        /// <summary>
        /// Fires on every close, including the Close() called by EjecutarTareasDeCierre; the flag
        /// inside LiberarRecursosDeCierre turns that second call into a no-op.
        /// </summary>
        private void MainWindow_Closed(object sender, WindowEventArgs args)
        {
            _ = LiberarRecursosDeCierre();
        }

        /// <summary>
        /// Sets the force flag first, so clicks on the close button made during the async release
        /// are ignored.
        /// </summary>
        private void CerrarAplicacionDeVerdad()
        {
            _forzarCierre = true;
            EjecutarTareasDeCierre();
        }
        /// <summary>
        /// async void, so a failure is only written to the console; if the release throws, Close()
        /// is skipped and the window stays open.
        /// </summary>
        private async void EjecutarTareasDeCierre()
        {
            try
            {
                await LiberarRecursosDeCierre();
                Close();
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error al cerrar recursos: " + ex.Message);
            }
        }
        /// <summary>
        /// Stops the Calmezo windows, the community, game and GPU fan services, then returns the
        /// torrent shutdown task so callers can await it before the window closes.
        /// </summary>
        private Task LiberarRecursosDeCierre()
        {
            // A second call gets a task that has already completed, so the torrent service is not
            // stopped twice.
            if (_recursosCierreLiberados)
                return Task.CompletedTask;

            _recursosCierreLiberados = true;
            CerrarVentanasCalmezo();
            _comunidadNovedadesService?.Stop();
            _gameOptimizationService?.Stop();
            _gpuFanCurveService?.Stop();
            return TorrentService.PararTodoAsync();
        }
        /// <summary>
        /// Closes the window this class opened, then every other panel through the static
        /// CloseAllPanels; errors are only logged so that the shutdown carries on.
        /// </summary>
        private void CerrarVentanasCalmezo()
        {
            try
            {
                _calmezoPanelWindow?.Close();
                _calmezoPanelWindow = null;

                Views.Calmezo.CalmezoPanelWindow.CloseAllPanels();
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error cerrando Calmezo: " + ex.Message);
            }
        }

        /// <summary>
        /// Hides the window without closing it; the tray icon's show callback brings it back.
        /// </summary>
        private void MinimizarAIcono()
        {
            _launcherVisible = false;
            this.Hide();
        }

        /// <summary>
        /// Each time the service reports new posts, this handler builds a toast with the author's
        /// cached avatar, or the app icon as fallback, and raises the badge count by the number
        /// reported.
        /// </summary>
        private void InicializarComunidadNovedades()
        {
            _comunidadNovedadesService = new Services.Comunidad.ComunidadNovedadesService();

            _comunidadNovedadesService.OnNovedadesDetectadas += async novedades =>
            {
                string iconoNotificacion = System.IO.Path.Combine(AppContext.BaseDirectory, "Assets/Icons/InutilInside.ico");

                // The avatar is fetched only when both the URL and the gamertag are present,
                // because the gamertag becomes the cache file name.
                if (!string.IsNullOrWhiteSpace(novedades.UltimoAutorAvatarUrl) &&
                    !string.IsNullOrWhiteSpace(novedades.UltimoAutorGamertag))
                {
                    string avatarLocal = await ObtenerAvatarLocalAsync(
                        novedades.UltimoAutorAvatarUrl,
                        novedades.UltimoAutorGamertag);

                    if (!string.IsNullOrWhiteSpace(avatarLocal))
                        iconoNotificacion = avatarLocal;
                }
                WindowsToastHelper.Enviar(
                    "Inutil Launcher",
                    $"{novedades.UltimoAutorGamertag} ha comentado en la comunidad.",
                    iconoNotificacion);

                IncrementarPostsNuevos(novedades.TotalNuevos);
            };

            _comunidadNovedadesService.Start();
        }

        /// <summary>
        /// The fixed 1.5 s delay comes first; MostrarLastUpdatesSiTocaAsync then polls for XamlRoot
        /// on top of it.
        /// </summary>
        private async Task LanzarPopupLastUpdatesCuandoLaVentanaEsteListaAsync()
        {
            try
            {
                // Dejamos arrancar el Loaded + rutas + token + botones antes del popup.
                await Task.Delay(1500);
                await MostrarLastUpdatesSiTocaAsync();
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error lanzando popup de LastUpdates: " + ex.Message);
            }
        }
        /// <summary>
        /// Shows the LastUpdates dialog at most once per saved "seen" flag; any early return leaves
        /// _lastUpdatesPopupChecked false, so a later call can try again.
        /// </summary>
        private async Task MostrarLastUpdatesSiTocaAsync()
        {
            // Skips when the check has already finished or a dialog is being shown right now.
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

                // Raised before the waits below so that a second caller returns at once; the
                // finally block always lowers it.
                _isShowingLastUpdates = true;

                // La ventana principal puede haberse mostrado, pero su XamlRoot todavía no está listo.
                // Se espera un poco antes de abrir el ContentDialog de LastUpdates.
                for (int i = 0; i < 20; i++)
                {
                    // Polls up to 20 times, 250 ms apart, so at most about 5 s are added to the
                    // earlier 1.5 s delay.
                    if (Content?.XamlRoot != null)
                        break;

                    await Task.Delay(250);
                }

                if (Content?.XamlRoot == null)
                    return;

                var popup = new Views.Popups.LastUpdates(GetVersion(), true)
                {
                    XamlRoot = Content.XamlRoot
                };

                // The seen flag is saved only after the dialog was actually shown; if showing
                // keeps failing, the popup comes back on the next start.
                bool mostrado = await MostrarDialogCuandoSePuedaAsync(popup);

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
        /// Opening the community view counts as reading the new posts, so the badge is cleared.
        /// </summary>
        private void CommunityBadge_Click(object sender, RoutedEventArgs e)
        {
            MainContentFrame.Navigate(typeof(Views.Panels.ComunidadView));
            LimpiarPostsNuevos();
        }
        /// <summary>
        /// Returns the path of a PNG in the local avatar cache, downloading it only when no file
        /// with that gamertag's name exists yet; any failure returns null.
        /// </summary>
        private async Task<string?> ObtenerAvatarLocalAsync(string avatarUrl, string gamertag)
        {
            try
            {
                string cacheFolder = System.IO.Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "InutilLauncher",
                    "cache",
                    "avatars");

                System.IO.Directory.CreateDirectory(cacheFolder);

                // Drops every character that can't appear in a file name, so gamertag "Ana:99"
                // becomes "Ana99.png"; two gamertags that differ only in such characters share one
                // file.
                string safeName = string.Concat(gamertag.Where(c =>
                    !System.IO.Path.GetInvalidFileNameChars().Contains(c)));

                // A gamertag made only of invalid characters leaves no usable name, so no file is
                // created.
                if (string.IsNullOrWhiteSpace(safeName))
                    return null;

                string localPath = System.IO.Path.Combine(cacheFolder, safeName + ".png");

                // A cached file is returned as is and never refreshed, even if the avatar URL
                // changes later.
                if (System.IO.File.Exists(localPath))
                    return localPath;

                using var http = new System.Net.Http.HttpClient();
                byte[] bytes = await http.GetByteArrayAsync(avatarUrl);
                await System.IO.File.WriteAllBytesAsync(localPath, bytes);

                return localPath;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Adds to the running total: reports of 2 and then 3 posts show "5" on the badge.
        /// </summary>
        public void IncrementarPostsNuevos(int cantidad)
        {
            _newPostsCount += cantidad;
            TB_NewPostsCount.Text = _newPostsCount.ToString();
            BD_NewPosts.Visibility = Visibility.Visible;
        }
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
        /// Sets the counter and the label back to 0 and hides the badge.
        /// </summary>
        public void LimpiarPostsNuevos()
        {
            _newPostsCount = 0;
            TB_NewPostsCount.Text = "0";
            BD_NewPosts.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The monitor runs only when the setting is exactly true; a null Settings object counts as
        /// off.
        /// </summary>
        private void InicializarOptimizacionJuegos()
        {
            if (SettingsManager.Settings?.PerformanceGameOptimizationEnabled != true)
                return;

            _gameOptimizationService = new Services.Performance.GameOptimizationService();
            _gameOptimizationService.Start();
        }

        /// <summary>
        /// Creates the service on first use, then calls Start and Reload in that order so that a
        /// new or stopped monitor picks up the changed settings; when the option is off it only
        /// stops the monitor.
        /// </summary>
        public void ReloadGameOptimizationMonitor()
        {
            if (SettingsManager.Settings?.PerformanceGameOptimizationEnabled == true)
            {
                _gameOptimizationService ??= new Services.Performance.GameOptimizationService();
                _gameOptimizationService.Start();
                _gameOptimizationService.Reload();
            }
            else
            {
                _gameOptimizationService?.Stop();
            }
        }


        /// <summary>
        /// Applies the saved fan mode at launch: a mode containing "Curva" runs the curve service,
        /// a mode containing "Manual" sets the fixed percentage, and any other mode returns the fan
        /// to automatic.
        /// </summary>
        private void AplicarModoGpuFanInicio()
        {
            var settings = SettingsManager.Settings;

            if (settings?.PerformanceGpuControlsEnabled != true)
                return;

            // En FullBoost es el coordinador central quien fija los ventiladores.
            // Si la curva sigue viva aquí, puede pisar ese estado justo al cargar el launcher.
            if (Services.Performance.GpuFanControlCoordinator.IsFullBoostForced)
                return;

            // A missing mode is treated as "Automatico", so it matches neither "Curva" nor
            // "Manual" and ends in the automatic branch.
            string mode = settings.PerformanceGpuFanMode ?? "Automatico";

            if (mode.Contains("Curva", StringComparison.OrdinalIgnoreCase))
            {
                _gpuFanCurveService ??= new Services.Performance.GpuFanCurveService();
                _gpuFanCurveService.Start();
            }
            else
            {
                // The curve service is stopped first so it can't override the manual or automatic
                // setting applied below.
                _gpuFanCurveService?.Stop();

                // The hardware call runs on the thread pool and its exceptions are swallowed, so a
                // failing fan call can't block or crash startup.
                _ = Task.Run(() =>
                {
                    try
                    {
                        var performanceService = new Services.Performance.PerformanceMonitorService();

                        if (mode.Contains("Manual", StringComparison.OrdinalIgnoreCase))
                        {
                            performanceService.SetGpuFanManual(settings.PerformanceGpuFanManualPercent);
                        }
                        else
                        {
                            performanceService.SetGpuFanAutomatic();
                        }
                    }
                    catch
                    {
                    }
                });
            }
        }

        /// <summary>
        /// Called after settings change: FullBoost only stops the curve, curve mode reloads it, and
        /// any other mode stops the curve and reapplies the startup mode when GPU controls are
        /// enabled.
        /// </summary>
        public void ReloadGpuFanCurveMonitor()
        {
            // Si FullBoost está activo, la restauración debe ser ligera.
            if (Services.Performance.GpuFanControlCoordinator.IsFullBoostForced)
            {
                _gpuFanCurveService?.Stop();
                return;
            }

            bool useGpuControls = SettingsManager.Settings?.PerformanceGpuControlsEnabled == true;

            // Both checks are needed: curve mode counts only while GPU controls are enabled.
            if (useGpuControls && SettingsManager.Settings?.PerformanceGpuFanMode?.Contains("Curva", StringComparison.OrdinalIgnoreCase) == true)
            {
                _gpuFanCurveService ??= new Services.Performance.GpuFanCurveService();
                _gpuFanCurveService.Reload();
            }
            else
            {
                _gpuFanCurveService?.Stop();

                // AplicarModoGpuFanInicio checks FullBoost and the mode again and then sets the
                // manual or automatic fan.
                if (useGpuControls)
                    AplicarModoGpuFanInicio();
            }
        }

        /// <summary>
        /// Stops only the curve service; the fan stays wherever the hardware was last set.
        /// </summary>
        public void PauseGpuFanConfiguredControl()
        {
            _gpuFanCurveService?.Stop();
        }

        /// <summary>
        /// The flag makes a second call do nothing, so the tray icon is registered only once.
        /// </summary>
        private void InicializarIcono()
        {
            if (_trayInicializado)
                return;

            // The first callback shows the window again; the second, the exit action, is queued on
            // the window's DispatcherQueue so that the real close runs on the UI thread.
            TrayIconNativeHelper.Initialize(
                "Assets\\Icons\\InutilInside.ico",
                "Inutil Launcher",
                () =>
                {
                    MostrarLauncherDesdeIcono();
                },
                () =>
                {
                    DispatcherQueue.TryEnqueue(() =>
                    {
                        CerrarAplicacionDeVerdad();
                    });
                });

            _trayInicializado = true;
        }

        /// <summary>
        /// Sets the download root before the service starts, so the torrent service sees the
        /// configured folder from the first moment.
        /// </summary>
        public async void IniciarTorrents()
        {
            var _settings = SettingsManager.Settings;
            Helpers.TorrentPaths.DownloadsRoot = _settings.TorrentDownloadFolder;
            await TorrentService.InicializarAsync();
        }

        /// <summary>
        /// Hides the system title bar and extends the content into it, so TopBar has to be
        /// registered as the drag area to keep the window movable.
        /// </summary>
        private async void CrearAparenciaForm()
        {
            this.IsTitleBarVisible = false;
            this.AppWindow.TitleBar.ExtendsContentIntoTitleBar = true;
            Helpers.WindowHelper.EnableDrag(this, TopBar);
            SystemBackdrop = new Microsoft.UI.Xaml.Media.MicaBackdrop();
            this.AppWindow.Title = "Inutil Launcher";
            this.SetIcon("Assets\\Icons\\InutilInside.ico");
            Width = 1550;
            Height = 950;
            this.CenterOnScreen();

            QuitarOpcionesWindowsBarraTitulo();
        }
        private void QuitarOpcionesWindowsBarraTitulo()
        {
        }

        private void BringToFront()
        {
            MostrarLauncherDesdeIcono();
        }

        /// <summary>
        /// Uses _launcherVisible, not the real window state, to decide whether to hide or show.
        /// </summary>
        public void ToggleLauncherVisibilityFromCalmezo()
        {
            if (_launcherVisible)
            {
                _launcherVisible = false;
                this.Hide();
            }
            else
            {
                MostrarLauncherDesdeIcono();
            }
        }

        /// <summary>
        /// Sets the flag, activates the window, then calls ShowWindow on the native handle so that
        /// a hidden or minimised window is brought back.
        /// </summary>
        private void MostrarLauncherDesdeIcono()
        {
            _launcherVisible = true;
            Activate();

            IntPtr hwnd = WindowNative.GetWindowHandle(this);
            Win32Interop.ShowWindow(hwnd, 9);
        }

        private void Minimize_Click(object sender, RoutedEventArgs e)
        {
            this.Minimize();
        }

        /// <summary>
        /// Toggles between maximised and restored; presenters of any other type are ignored.
        /// </summary>
        private void Maximize_Click(object sender, RoutedEventArgs e)
        {
            if (AppWindow.Presenter is Microsoft.UI.Windowing.OverlappedPresenter presenter)
            {
                if (presenter.State == Microsoft.UI.Windowing.OverlappedPresenterState.Maximized)
                    presenter.Restore();
                else
                    presenter.Maximize();
            }
        }

        /// <summary>
        /// Hides to the tray in the same way as MinimizarAIcono.
        /// </summary>
        private void Hide_Click(object sender, RoutedEventArgs e)
        {
            _launcherVisible = false;
            this.Hide();
        }

        /// <summary>
        /// With no saved session the sidebar stays locked. With one, it tries to refresh the token,
        /// keeps the stored token if that fails, and then fills Session and the UI.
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

            string tokenActivo = ses.Token;

            try
            {
                var api = new Services.Api.UsuarioApiClient(new HttpClient());
                string? tokenRefrescado = await api.RefrescarTokenSesionLocalAsync(ses);

                // A refreshed token is saved at once, so the next start loads the new one; an
                // empty result keeps the old token.
                if (!string.IsNullOrWhiteSpace(tokenRefrescado))
                {
                    ses.Token = tokenRefrescado;
                    tokenActivo = tokenRefrescado;
                    LoginSessionManager.GuardarSesion(ses);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("⚠️ No se pudo refrescar la sesión local: " + ex.Message);
            }

            Session.Usuario = dto;
            Session.Token = tokenActivo;
            await ActualizarUIYGuardarSesionAsync(dto, tokenActivo);
        }

        /// <summary>
        /// Handles the custom close button; how it closes comes from ElegirCierre with the current
        /// settings.
        /// </summary>
        private async void Close_Click(object sender, RoutedEventArgs e)
        {
            if (_forzarCierre)
                return;

            try
            {
                var settings = SettingsManager.Settings;
                var behavior = ElegirCierre(settings);

                switch (behavior)
                {
                    // This path releases resources and closes without setting _forzarCierre,
                    // unlike CerrarAplicacionDeVerdad.
                    case CloseBehavior.CloseAutomatically:
                        EjecutarTareasDeCierre();
                        break;

                    case CloseBehavior.MinimizeToTray:
                        MinimizarAIcono();
                        break;

                    case CloseBehavior.Ask:
                        // A second click while the dialog is open returns here; the finally block
                        // below lowers the flag even when the dialog throws.
                        if (_mostrandoDialogoCierre)
                            return;

                        _mostrandoDialogoCierre = true;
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
                Console.WriteLine("❌ Error al gestionar cierre: " + ex.Message);
            }
        }

        /// <summary>
        /// Primary closes for real, secondary minimises to the tray, and Cancel or dismissing the
        /// dialog does nothing.
        /// </summary>
        private async Task MostrarDialogoCierreAsync()
        {
            ContentDialog dialog = new ContentDialog
            {
                Title = "Cerrar Inutil Launcher",
                Content = "¿Qué quieres hacer al pulsar cerrar?",
                PrimaryButtonText = "Cerrar",
                SecondaryButtonText = "Minimizar a icono",
                CloseButtonText = "Cancelar",
                XamlRoot = Content.XamlRoot
            };

            ContentDialogResult result = await dialog.ShowAsync();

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
        /// When HayVersionNuevaAsync reports a newer version, the update panel is shown and its
        /// text blinks; errors are only logged.
        /// </summary>
        private async Task ComprobarActualizacionAsync()
        {
            try
            {
                using HttpClient http = new HttpClient();

                if (await HayVersionNuevaAsync(http))
                {
                    UpdatePanel.Visibility = Visibility.Visible;

                    // Arrancamos el parpadeo del aviso
                    var story = TB_UpdateText.Resources["BlinkStoryboard"]
                        as Microsoft.UI.Xaml.Media.Animation.Storyboard;

                    // The storyboard's first child is pointed at TB_UpdateText's Opacity in code
                    // before Begin.
                    Microsoft.UI.Xaml.Media.Animation.Storyboard.SetTarget(
                        story.Children[0], TB_UpdateText);

                    Microsoft.UI.Xaml.Media.Animation.Storyboard.SetTargetProperty(
                        story.Children[0], "Opacity");

                    story.Begin();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error comprobando actualización: " + ex.Message);
            }
        }
        private void BT_Login_Click(object sender, RoutedEventArgs e)
        {
            MostrarPopupLogin((FrameworkElement)sender);
        }


        /// <summary>
        /// Puts the login popup above the button with their right edges lined up; a button at X
        /// 100, Y 800 that is 60 wide gives offsets 100 − (220 − 60) = −60 and 800 − 150 − 10 =
        /// 640.
        /// </summary>
        private void MostrarPopupLogin(FrameworkElement target)
        {
            _popupVisible = true;

            var transform = target.TransformToVisual(null);
            var point = transform.TransformPoint(new Windows.Foundation.Point(0, 0));

            double popupWidth = 220;
            double popupHeight = 150;

            LoginPopup.HorizontalOffset = point.X - (popupWidth - target.ActualWidth);
            LoginPopup.VerticalOffset = point.Y - popupHeight - 10;

            LoginPopup.IsOpen = true;

            // Animación slide-up
            if (LoginPopup.Child is Border b && b.RenderTransform is Microsoft.UI.Xaml.Media.TranslateTransform t)
            {
                var slide = new Microsoft.UI.Xaml.Media.Animation.DoubleAnimation
                {
                    From = 20,
                    To = 0,
                    Duration = new Duration(TimeSpan.FromMilliseconds(200)),
                    EasingFunction = new Microsoft.UI.Xaml.Media.Animation.QuadraticEase
                    {
                        EasingMode = Microsoft.UI.Xaml.Media.Animation.EasingMode.EaseOut
                    }
                };

                Microsoft.UI.Xaml.Media.Animation.Storyboard.SetTarget(slide, t);
                Microsoft.UI.Xaml.Media.Animation.Storyboard.SetTargetProperty(slide, "Y");

                var story = new Microsoft.UI.Xaml.Media.Animation.Storyboard();
                story.Children.Add(slide);
                story.Begin();
            }
        }

        /// <summary>
        /// Enables or disables the listed sidebar buttons as one group and dims them to 0.35
        /// opacity when locked; the login button is enabled only while nobody is logged in.
        /// </summary>
        private void ActualizarEstadoSidebar(bool logueado)
        {
            // Botones del menú lateral
            BTN_Home.IsEnabled = logueado;
            BTN_Comunidad.IsEnabled = logueado;
            BTN_VoipChanels.IsEnabled = logueado;
            BTN_Emulator.IsEnabled = logueado;
            BTN_Servers.IsEnabled = logueado;
            BTN_Steam.IsEnabled = logueado;
            BTN_Epic.IsEnabled = logueado;
            BTN_Luna.IsEnabled = logueado;
            BTN_PCGames.IsEnabled = logueado;
            BTN_Torrent.IsEnabled = logueado;
            BTN_TV.IsEnabled = logueado;
            BTN_Performance.IsEnabled = logueado;

            // Efecto visual (opcional, pero recomendable)
            double opacity = logueado ? 1.0 : 0.35;

            BTN_Home.Opacity = opacity;
            BTN_Comunidad.Opacity = opacity;
            BTN_VoipChanels.Opacity = opacity;
            BTN_Emulator.Opacity = opacity;
            BTN_Servers.Opacity = opacity;
            BTN_Steam.Opacity = opacity;
            BTN_Epic.Opacity = opacity;
            BTN_Luna.Opacity = opacity;
            BTN_PCGames.Opacity = opacity;
            BTN_Torrent.Opacity = opacity;
            BTN_TV.Opacity = opacity;
            BTN_Performance.Opacity = opacity;

            BT_Login.IsEnabled = !logueado;
        }
        /// <summary>
        /// Closes the login popup and clears its visibility flag.
        /// </summary>
        private void OcultarPopupLogin()
        {
            _popupVisible = false;
            LoginPopup.IsOpen = false;
        }

        /// <summary>
        /// Google login: gets a token, reads the account, overlays the name, gamertag and image
        /// stored in the database, asks for a gamertag when none exists, refreshes the token and
        /// saves the session; an empty or null result at any step ends the flow quietly.
        /// </summary>
        private async void BT_LoginGoogle_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Paso 1: iniciar login via backend
                string? token = await GoogleAuthHelper.IniciarLoginGoogleAsync();
                if (string.IsNullOrEmpty(token))
                return;

                // Paso 2: obtener usuario (email, nombre, imagen)
                var user = await GoogleAuthHelper.ObtenerUsuarioDesdeApiAsync(token);
                if (user == null)
                return;

                // Paso 3: validar contra tu tabla Usuarios (email + gamertag)
                var api = new Services.Api.UsuarioApiClient(new HttpClient());
                var usuarioReal = await api.ObtenerUsuarioPorEmailAsync(user.Email);

                if (usuarioReal != null)
                {
                    // El usuario existe, usamos su nombre y gamertag reales
                    user.Nombre = usuarioReal.Nombre ?? user.Nombre;
                    user.Gamertag = usuarioReal.GamerTag ?? user.Gamertag;
                    if (!string.IsNullOrWhiteSpace(usuarioReal.ImagenBase64))
                        user.ImagenBase64 = usuarioReal.ImagenBase64;
                }

                UserInfoDto? dto;

                // A user with no gamertag goes through the helper dialog; returning null there
                // means the user cancelled and nothing is saved.
                if (user.RequiresGamertag || string.IsNullOrWhiteSpace(user.Gamertag))
                {
                    // Usuario nuevo → mostrar diálogo con form
                    dto = await GoogleAuthHelper.ProcesarUsuarioSinGamertagAsync(user, token, this);
                    if (dto == null)
                    return;
                    await ActualizarUIYGuardarSesionAsync(dto, token);
                }
                else
                {
                    dto = user;
                    // Usuario existente → perfecto
                    await ActualizarUIYGuardarSesionAsync(user, token);
                }

                // The refresh falls back to the current token on failure, so the UI and the saved
                // session are always given a token.
                token = await IntentarRefrescarTokenSesionAsync(dto, token, "Google");
                await ActualizarUIYGuardarSesionAsync(dto, token);

                if (_configPanel != null)
                {
                    await _configPanel.CargarPerfilUsuarioDesdeLogin();
                }

                // Saved to disk only at the end, after the refresh, so the stored token is the
                // most recent one.
                LoginSessionManager.GuardarSesion(dto, token, "Google");
                Console.WriteLine($"✅ Sesión guardada correctamente para {dto.Nombre} ({dto.Email})");
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error en login Google: " + ex.Message);
            }
        }
        /// <summary>
        /// Fills the static Session and the header UI and unlocks the sidebar; it doesn't write to
        /// disk, so callers persist the session through LoginSessionManager.GuardarSesion.
        /// </summary>
        private async Task ActualizarUIYGuardarSesionAsync(UserInfoDto user, string token)
        {
            // With no image, it borrows the one from the stored session when the emails match
            // ignoring case, so a login without an image keeps the known avatar.
            if (string.IsNullOrWhiteSpace(user.ImagenBase64))
            {
                var session = LoginSessionManager.CargarSesion();

                if (session != null &&
                    string.Equals(session.Email, user.Email, StringComparison.OrdinalIgnoreCase) &&
                    !string.IsNullOrWhiteSpace(session.ImagenBase64))
                {
                    user.ImagenBase64 = session.ImagenBase64;
                }
            }

            Session.Usuario = user;
            Session.Token = token;

            if (!string.IsNullOrEmpty(user.ImagenBase64))
            {
                IMG_User.Source = await Helpers.Converters.ImageConverter.ConvertirBase64AImagenAsync(user.ImagenBase64);
            }
            ActualizarEstadoSidebar(true);
            // A null gamertag shows "Usuario" in the header.
            TB_UserName.Text = user.Gamertag ?? "Usuario";
            BT_Login.Visibility = Visibility.Collapsed;
            UserInfoPanel.Visibility = Visibility.Visible;
        }

        private void TB_UserName_PointerEntered(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            TB_UserName.Foreground = new Microsoft.UI.Xaml.Media.SolidColorBrush(
                Windows.UI.Color.FromArgb(255, 170, 170, 170));
        }


        private void TB_UserName_PointerExited(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            TB_UserName.Foreground = new Microsoft.UI.Xaml.Media.SolidColorBrush(Microsoft.UI.Colors.White);
        }

        private void TB_UserName_Tapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            TB_UserName.ContextFlyout?.ShowAt(TB_UserName);
        }
        /// <summary>
        /// Locks the sidebar, clears the in-memory and saved session and resets the header to show
        /// the login button.
        /// </summary>
        private void LogoutMenu_Click(object sender, RoutedEventArgs e)
        {
            ActualizarEstadoSidebar(false);
            Session.CerrarSesion();
            LoginSessionManager.BorrarSesion();

            IMG_User.Source = null;
            TB_UserName.Text = string.Empty;

            UserInfoPanel.Visibility = Visibility.Collapsed;
            BT_Login.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Microsoft login: the Graph account gives the email, name and photo, while the gamertag
        /// comes only from the database, so a missing user is created and a user without a gamertag
        /// is completed before entry.
        /// </summary>
        private async void BT_LoginMicrosoft_Click(object sender, RoutedEventArgs e)
        {
            OcultarPopupLogin();

            try
            {
                var loginWindow = new MicrosoftLoginWindow();
                string token = await loginWindow.ObtenerTokenAsync();

                if (string.IsNullOrWhiteSpace(token))
                    return;

                // Obtener datos del usuario desde Microsoft Graph
                var helper = new MicrosoftLoginHelper();
                var (email, nombre, imagen) =
                    await helper.ObtenerUsuarioDesdeGraphAsync(token);

                // Without an email the account can't be matched to a database user, so the login
                // stops.
                if (string.IsNullOrWhiteSpace(email))
                    return;

                // Crear objeto igual que Google pero de forma local
                var user = new UserInfoDto
                {
                    Nombre = nombre ?? "Usuario",
                    Email = email,
                    ImagenBase64 = (imagen != null && imagen.Length > 0) ? Convert.ToBase64String(imagen) : string.Empty
                };

                var api = new Services.Api.UsuarioApiClient(new HttpClient());
                var usuarioReal = await api.ObtenerUsuarioPorEmailAsync(email);

                bool requiereCrearUsuario = usuarioReal == null;
                // Both cases ask for a gamertag; requiereCrearUsuario then chooses between
                // registering a new user and completing an existing one.
                bool requiereGamertag = requiereCrearUsuario || string.IsNullOrWhiteSpace(usuarioReal?.GamerTag);

                if (usuarioReal != null)
                {
                    user.Nombre = usuarioReal.Nombre ?? user.Nombre;
                    user.Gamertag = usuarioReal.GamerTag ?? user.Gamertag;
                    if (!string.IsNullOrWhiteSpace(usuarioReal.ImagenBase64))
                        user.ImagenBase64 = usuarioReal.ImagenBase64;
                }

                // Microsoft no aporta gamertag. Si la cuenta es nueva o no tiene gamertag todavía,
                // se pide el mismo tipo de diálogo que en Google y se crea/completa en la BBDD.
                if (requiereGamertag)
                {
                    // Null means the dialog was cancelled, and nothing is written.
                    var dtoMicrosoft = await ProcesarUsuarioOAuthSinGamertagAsync(user, "Microsoft");
                    if (dtoMicrosoft == null)
                        return;

                    user = dtoMicrosoft;

                    var registerResult = requiereCrearUsuario
                        ? await api.RegistrarUsuarioOAuthAsync(user, "Microsoft")
                        : await api.CompletarGamertagOAuthAsync(user);

                    if (!registerResult.ok)
                    {
                        await MostrarErrorLoginAsync("No se ha podido crear o completar el usuario en la BBDD.\n\n" + registerResult.message);
                        return;
                    }
                }

                // Después de crear/completar, se vuelve a leer el usuario desde la BBDD. Si no
                // aparece o sigue sin gamertag, no se entra al launcher.
                usuarioReal = await api.ObtenerUsuarioPorEmailAsync(email);

                if (usuarioReal == null || string.IsNullOrWhiteSpace(usuarioReal.GamerTag))
                {
                    string accion = requiereCrearUsuario ? "crear" : "completar";
                    await MostrarErrorLoginAsync(
                        $"Microsoft ha autenticado la cuenta, pero despues de {accion} el usuario no se puede leer desde la BBDD.\n\n" +
                        $"Email: {email}\n" +
                        $"Gamertag: {user.Gamertag}\n\n" +
                        "Revisa que la API desplegada sea la nueva y que escriba en la misma BBDD que consulta /api/usuario/email.");
                    return;
                }

                user.Nombre = usuarioReal.Nombre ?? user.Nombre;
                // Taken from the database without fallback; the check above already proved it
                // isn't empty.
                user.Gamertag = usuarioReal.GamerTag;
                if (!string.IsNullOrWhiteSpace(usuarioReal.ImagenBase64))
                    user.ImagenBase64 = usuarioReal.ImagenBase64;

                token = await IntentarRefrescarTokenSesionAsync(user, token, "Microsoft");

                await ActualizarUIYGuardarSesionAsync(user, token);
                LoginSessionManager.GuardarSesion(user, token, "Microsoft");

                // Cargar en ConfigPanel si está abierto
                if (_configPanel != null)
                    await _configPanel.CargarPerfilUsuarioDesdeLogin();

                Console.WriteLine($"✅ Sesión Microsoft guardada correctamente para {user.Nombre} ({user.Email})");
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error en login Microsoft: " + ex.Message);
            }
        }

        /// <summary>
        /// Builds a SessionData from the user and asks the API for a refreshed token. An empty
        /// result or an exception returns the original token; a user with a null Nombre and
        /// Gamertag "Kai" is sent with Nombre "Kai".
        /// </summary>
        private static async Task<string> IntentarRefrescarTokenSesionAsync(UserInfoDto user, string token, string provider)
        {
            try
            {
                var session = new Models.SessionData
                {
                    Provider = provider,
                    Email = user.Email ?? string.Empty,
                    Nombre = user.Nombre ?? user.Gamertag ?? "Usuario",
                    Gamertag = user.Gamertag ?? string.Empty,
                    ImagenBase64 = user.ImagenBase64 ?? string.Empty,
                    Token = token
                };

                var api = new Services.Api.UsuarioApiClient(new HttpClient());
                string? tokenRefrescado = await api.RefrescarTokenSesionLocalAsync(session);
                return string.IsNullOrWhiteSpace(tokenRefrescado) ? token : tokenRefrescado;
            }
            catch (Exception ex)
            {
                Console.WriteLine("⚠️ No se pudo refrescar el JWT tras login: " + ex.Message);
                return token;
            }
        }
        /// <summary>
        /// Shows or hides each sidebar button from its setting; Epic and PCGames are always hidden
        /// whatever the settings say.
        /// </summary>
        public void AplicarSidebarDesdeSettings()
        {
            var s = SettingsManager.Settings;

            BTN_Home.Visibility = s.SidebarHome ? Visibility.Visible : Visibility.Collapsed;
            BTN_Comunidad.Visibility = s.SidebarComunidad ? Visibility.Visible : Visibility.Collapsed;
            BTN_Servers.Visibility = s.SidebarServers ? Visibility.Visible : Visibility.Collapsed;
            BTN_Minecraft.Visibility = s.SidebarMinecraft ? Visibility.Visible : Visibility.Collapsed;
            BTN_Steam.Visibility = s.SidebarSteam ? Visibility.Visible : Visibility.Collapsed;
            BTN_Epic.Visibility = Visibility.Collapsed;
            BTN_Luna.Visibility = s.SidebarLuna ? Visibility.Visible : Visibility.Collapsed;
            BTN_PCGames.Visibility = Visibility.Collapsed;
            BTN_Torrent.Visibility = s.SidebarTorrent ? Visibility.Visible : Visibility.Collapsed;
            BTN_TV.Visibility = s.SidebarTV ? Visibility.Visible : Visibility.Collapsed;
            BTN_Emulator.Visibility = s.SidebarEmulator ? Visibility.Visible : Visibility.Collapsed;
            BTN_Performance.Visibility = s.SidebarPerformance ? Visibility.Visible : Visibility.Collapsed;
        }

        private void Sidebar_Home_Click(object sender, RoutedEventArgs e)
        {
            MainContentFrame.Navigate(typeof(Views.Panels.VistaInicial));
        }

        private void Sidebar_Comunidad_Click(object sender, RoutedEventArgs e)
        {
            MainContentFrame.Navigate(typeof(Views.Panels.ComunidadView));
            LimpiarPostsNuevos();
        }
        private void Sidebar_Servers_Click(object sender, RoutedEventArgs e)
        {
            MainContentFrame.Navigate(typeof(Views.Panels.ServersPanel));
        }
        private void Sidebar_Minecraft_Click(object sender, RoutedEventArgs e)
        {
            MainContentFrame.Navigate(typeof(Views.GamePanels.Minecraft));
        }
        /// <summary>
        /// The VoIP panel is assigned as Content, not navigated to, so one instance and its state
        /// persist across visits.
        /// </summary>
        private void Sidebar_VoipChanels_Click(object sender, RoutedEventArgs e)
        {
            if (!Session.EstaLogueado)
            {
                return;
            }
            else
            {
                if (_voipPanel == null)
                    _voipPanel = new Views.Panels.VoipPanel();
                MainContentFrame.Content = _voipPanel;
            }
        }
        private void Sidebar_Steam_Click(object sender, RoutedEventArgs e)
        {
            MainContentFrame.Navigate(typeof(Views.Panels.GamesPlatformPanel));
        }

        private void Sidebar_Epic_Click(object sender, RoutedEventArgs e)
        {
            MainContentFrame.Navigate(typeof(Views.Panels.GamesPlatformPanel));
        }

        private void Sidebar_TV_Click(object sender, RoutedEventArgs e)
        {
            MainContentFrame.Navigate(typeof(Views.Panels.TvPanel));
        }


        private void Sidebar_Performance_Click(object sender, RoutedEventArgs e)
        {
            MainContentFrame.Navigate(typeof(Views.Panels.PerformancePanel));
        }
        /// <summary>
        /// Returns without navigating when nobody is logged in.
        /// </summary>
        private void Sidebar_Emulador_Click(object sender, RoutedEventArgs e)
        {
            if (!Session.EstaLogueado)
                return;
            MainContentFrame.Navigate(typeof(Views.Panels.EmulatorPanel));
        }
        private void Sidebar_PCGames_Click(object sender, RoutedEventArgs e)
        {
            MainContentFrame.Navigate(typeof(Views.Panels.GamesPlatformPanel));
        }
        private void Sidebar_Luna_Click(object sender, RoutedEventArgs e)
        {
            MainContentFrame.Navigate(typeof(Views.Panels.LunaPanel));
        }
        private void Sidebar_Torrent_Click(object sender, RoutedEventArgs e)
        {
            MainContentFrame.Navigate(typeof(Views.Panels.TorrentsPanel));
        }

        public async Task IrATorrents()
        {
            MainContentFrame.Navigate(typeof(Views.Panels.TorrentsPanel));
        }
        /// <summary>
        /// Shows the shared profile panel directly, creating it only if InicializarPanels didn't
        /// run.
        /// </summary>
        private void Profile_Tapped(object sender, TappedRoutedEventArgs e)
        {
            if (_configPanel == null)
                _configPanel = new Views.Panels.ConfigPanel();
            MainContentFrame.Content = _configPanel;
        }

        /// <summary>
        /// Opens the Calmezo panel at launch only when that setting is true, using the default
        /// buttons merged into the saved ones and the monitor chosen by its saved device name.
        /// </summary>
        private void LanzarCalmezoSiCorresponde()
        {
            var settings = SettingsManager.Settings;

            if (settings?.CalmezoStartOnLauncherStart != true)
                return;

            List<Models.Calmezo.CalmezoTopButtonSetting> buttons =
                Services.Calmezo.CalmezoService.EnsureDefaultButtons(settings.CalmezoButtons);

            var calmezoService = new Services.Calmezo.CalmezoService();
            var monitorsService = new Services.Monitors.MonitorsService();
            Services.Monitors.MonitorInfo monitor = monitorsService.GetPanelMonitor(settings.CalmezoMonitorDeviceName);

            // Any earlier panel window is closed first so that only one is tracked in
            // _calmezoPanelWindow.
            _calmezoPanelWindow?.Close();
            _calmezoPanelWindow = new Views.Calmezo.CalmezoPanelWindow(
                calmezoService.BuildDeck(buttons),
                monitor);
            _calmezoPanelWindow.ShowPanel();
        }
        /// <summary>
        /// With the dock off, it closes and clears every active bar; with it on, it initialises the
        /// dock from settings and optionally hides the bars while a fullscreen app runs.
        /// </summary>
        private void LanzarBarraIconos()
        {
            var settings = SettingsManager.Settings;
            if (!settings.DockEnabled)
            {
                DockManager.BarrasActivas.ForEach(b => b.Close());
                DockManager.BarrasActivas.Clear();
                return;
            }

            var config = Helpers.DockConfigBuilder.FromLauncherSettings();

            DockManager.Inicializar(config);
            if (settings.OcultarDockEnFullscreen)
            {
                // The handlers are added with +=, so each call adds another pair; here it runs
                // once, from the constructor.
                InutilDock.Helpers.FullscreenHideHelper.OnFullscreenDetected += () =>
                {
                    foreach (var barra in InutilDock.DockManager.BarrasActivas)
                    {
                        barra.Hide();
                    }
                };

                InutilDock.Helpers.FullscreenHideHelper.OnFullscreenExit += () =>
                {
                    foreach (var barra in InutilDock.DockManager.BarrasActivas)
                    {
                        barra.Show();
                    }
                };

                InutilDock.Helpers.FullscreenHideHelper.Start(500);
            }
            else
            {
                // Stops the fullscreen watcher when the bars should stay visible in fullscreen.
                InutilDock.Helpers.FullscreenHideHelper.Stop();
            }
        }

        /// <summary>
        /// Rebuilds the dock from settings or closes every bar; the fullscreen hide handlers stay
        /// as they were set at startup.
        /// </summary>
        public void ActualizarDockDesdeSettings()
        {
            var settings = SettingsManager.Settings;
            if (!settings.DockEnabled)
            {
                DockManager.BarrasActivas.ForEach(b => b.Close());
                DockManager.BarrasActivas.Clear();
                return;
            }

            var config = Helpers.DockConfigBuilder.FromLauncherSettings();
            DockManager.Inicializar(config);
        }


        /// <summary>
        /// Downloads the installer to the temp folder, starts it through the shell and exits the
        /// app; on failure the button is re-enabled and its label restored.
        /// </summary>
        private async void BT_Update_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var settings = SettingsManager.Settings;
                // Cleared before the download so that the first start after the install shows the
                // "what's new" dialog again.
                if (settings != null)
                {
                    // El instalador sobrescribe el ejecutable local y el próximo arranque debe
                    // volver a mostrar la ventana informativa de novedades.
                    settings.LastUpdatesPopupSeen = false;
                    SettingsManager.Save(settings);
                }

                string url = "https://launcher-files.example/files/InutilLauncherSetup.exe";

                string tempPath = System.IO.Path.Combine(
                    System.IO.Path.GetTempPath(),
                    "InutilLauncherSetup.exe");

                // Disabled while downloading so a second click can't start a parallel download.
                BT_Update.IsEnabled = false;
                BT_Update.Content = "Descargando...";

                using (HttpClient client = new HttpClient())
                {
                    var data = await client.GetByteArrayAsync(url);
                    await System.IO.File.WriteAllBytesAsync(tempPath, data);

                    Console.WriteLine("⬇ Instalador descargado en " + tempPath);

                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = tempPath,
                        UseShellExecute = true
                    });

                    // Cerrar las ventanas de Calmezo y salir sin limpiar cache.
                    CerrarVentanasCalmezo();
                    // The app exits directly without LiberarRecursosDeCierre, so only the Calmezo
                    // windows are closed beforehand.
                    Microsoft.UI.Xaml.Application.Current.Exit();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error actualizando: " + ex.Message);

                BT_Update.IsEnabled = true;
                BT_Update.Content = "Actualizar";
            }
        }

        /// <summary>
        /// Retries ShowAsync after a COMException, waiting 350 ms between tries; after three
        /// retries the next COMException is passed to the caller, and any other exception is passed
        /// on at once.
        /// </summary>
        private async Task<bool> MostrarDialogCuandoSePuedaAsync(ContentDialog dialog)
        {
            int attempts = 0;

            while (true)
            {
                try
                {
                    await dialog.ShowAsync();
                    return true;
                }
                catch (COMException) when (attempts < 3)
                {
                    attempts++;
                    await Task.Delay(350);
                }
            }
        }

        /// <summary>
        /// Shows the gamertag dialog; anything but the primary button returns null. Otherwise it
        /// returns a copy with the chosen gamertag, the provider's image or the selected one, and
        /// RequiresGamertag set to false.
        /// </summary>
        private async Task<UserInfoDto?> ProcesarUsuarioOAuthSinGamertagAsync(UserInfoDto user, string providerName)
        {
            var image = await Helpers.Converters.ImageConverter.ConvertirBase64AImagenAsync(user.ImagenBase64);

            var popup = new WinIU3_Dalletro_Launcher.Views.Dialogs.GoogleConfirmDialog(
                user.Nombre,
                user.Email,
                image,
                this,
                providerName)
            {
                XamlRoot = Content.XamlRoot
            };

            var result = await popup.ShowAsync();

            if (result != ContentDialogResult.Primary)
                return null;

            return new UserInfoDto
            {
                Nombre = user.Nombre,
                Email = user.Email,
                Gamertag = popup.GamerTag,
                ImagenBase64 = popup.UsarImagenGoogle ? user.ImagenBase64 : popup.ImagenSeleccionadaBase64,
                RequiresGamertag = false
            };
        }

        /// <summary>
        /// Shows the message in a dialog with a single Aceptar button and waits for it to be
        /// closed.
        /// </summary>
        private async Task MostrarErrorLoginAsync(string mensaje)
        {
            ContentDialog dialog = new ContentDialog
            {
                Title = "Login incompleto",
                Content = mensaje,
                CloseButtonText = "Aceptar",
                XamlRoot = Content.XamlRoot
            };

            await dialog.ShowAsync();
        }
    }
}
