using Inutil_Launcher.helpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

using LandaBex.Helpers;     // 🔥 Para cerrar el launcher
using LandaBex.Models;      // 🔥 Para acceder a SteamGame
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using WinUIEx;

namespace LandaBex.Views.Panels
{
    public sealed partial class SteamPanel : Page
    {
        /// <summary>
        /// Shared by the event handler, the lookups and the repeater binding; the event handler
        /// adds to it only inside a dispatcher callback.
        /// </summary>
        private List<SteamGame> _juegosSteam = new();

        public SteamPanel()
        {
            InitializeComponent();
            // Loaded can fire more than once, so removing before adding keeps exactly one handler
            // attached. Unloaded detaches it so the static event stops calling into this page.
            Loaded += (_, _) =>
            {
                SteamHelper.JuegoEncontrado -= OnJuegoEncontrado;
                SteamHelper.JuegoEncontrado += OnJuegoEncontrado;
            };
            Unloaded += (_, _) => SteamHelper.JuegoEncontrado -= OnJuegoEncontrado;
            // Async void, so the constructor does not wait for the scan; it runs until its first
            // await and then returns.
            CargarJuegosSteam();
        }

        private void OnJuegoEncontrado(SteamGame juego)
        {
            DispatcherQueue.TryEnqueue(async () =>
            {
                // Runs on the UI thread, so this check and the Add are not interleaved with other
                // queued callbacks.
                if (_juegosSteam.Any(x => x.AppId == juego.AppId)) return;

                _juegosSteam.Add(juego);

                // List<T> raises no change notifications, and assigning the same instance again
                // leaves the property unchanged, so clearing it first forces the repeater to read
                // the list again.
                SteamListRepeater.ItemsSource = null;
                SteamListRepeater.ItemsSource = _juegosSteam;
            });
        }

        private async void CargarJuegosSteam()
        {
            LoadingSpinner.Visibility = Visibility.Visible;
            LoadingSpinner.IsActive = true; // 🔁 Activar el giro

            try
            {
                _juegosSteam.Clear();
                SteamListRepeater.ItemsSource = _juegosSteam;

                // Suscribir ANTES de llamar para cubrir juegos detectados en batches iniciales
                SteamHelper.JuegoEncontrado -= OnJuegoEncontrado;
                SteamHelper.JuegoEncontrado += OnJuegoEncontrado;

                // Games found during the scan reach the list through OnJuegoEncontrado, not
                // through this call's result.
                await SteamHelper.ObtenerJuegosInstaladosAsync();

                // ─── NAVEGAR AUTOMÁTICAMENTE AL PRIMER JUEGO ───
                if (_juegosSteam.Count > 0)
                {
                    // The web view is set up only when at least one game was found; otherwise the
                    // page shows the list alone.
                    WebViewManager.Register(SteamWebView);
                    await SteamWebView.EnsureCoreWebView2Async();
                    await CargarPaginaSteam(_juegosSteam[0].AppId);
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged; the finally block still stops and hides the spinner.
                Debug.WriteLine("❌ Error cargando juegos Steam: " + ex.Message);
            }
            finally
            {
                LoadingSpinner.IsActive = false; // ❌ Parar y ocultar
                LoadingSpinner.Visibility = Visibility.Collapsed;
            }
        }

        private async void SteamItem_Tapped(object sender, TappedRoutedEventArgs e)
        {
            var fe = sender as FrameworkElement;
            // Only a string Tag yields an AppId. When the Tag holds a SteamGame, as
            // Border_DataContextChanged sets, appId is null and the name fallback below is used.
            string? appId = fe?.Tag as string;

            // 1) intenta por Tag (poblado por el binding del AppId)
            var juego = FindGameByAppId(appId);

            // 2) fallback: toma el nombre del TextBlock dentro del template y busca por nombre
            if (juego == null)
            {
                string? nombre = FindNameInTemplate(fe);
                juego = FindGameByName(nombre);
            }

            // A tap that matches no game, or a game without an AppId, does nothing.
            if (juego == null || string.IsNullOrWhiteSpace(juego.AppId))
                return;

            await CargarPaginaSteam(juego.AppId);
        }

        private void Border_DataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
        {
            // Stores the bound game object itself in Tag, not its AppId string.
            if (args.NewValue is SteamGame juego)
            {
                sender.Tag = juego;
            }
        }

        // ✨ Hover gris oscuro
        private void Item_PointerEntered(object sender, PointerRoutedEventArgs e)
        {
            // Dark gray (60,60,60) while the pointer is over the item.
            if (sender is Border b)
                b.Background = new SolidColorBrush(
                    Windows.UI.Color.FromArgb(255, 60, 60, 60)
                );
        }

        // ✨ Volver al fondo original
        private void Item_PointerExited(object sender, PointerRoutedEventArgs e)
        {
            // Sets a fixed color (37,37,37) rather than restoring whatever background was there
            // before.
            if (sender is Border b)
                b.Background = new SolidColorBrush(
                    Windows.UI.Color.FromArgb(255, 37, 37, 37)
                );
        }

        private void LaunchGame_Click(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            var fe = sender as FrameworkElement;
            if (fe is null) return;

            // Requires the AppId as a string Tag and a matching game in the list; anything else
            // returns silently.
            string? appId = fe.Tag as string;
            if (string.IsNullOrWhiteSpace(appId)) return;

            var juego = FindGameByAppId(appId);
            if (juego is null) return;

            // Cargar settings actuales (ya cargadas al inicio)
            var settings = SettingsManager.Settings;

            // ¿Este juego debe cerrar el launcher?
            bool cerrarLauncher = settings.EnabledGameCloseLauncher?.Contains(appId) ?? false;

            // cerrarLauncher is true only when the settings list contains this AppId; a null list
            // counts as false.
            try
            {
                // Si tiene AppId → lanzar vía Steam
                if (!string.IsNullOrWhiteSpace(juego.AppId))
                {
                    string url = $"steam://rungameid/{juego.AppId}";
                    Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                    Debug.WriteLine($"▶ Lanzando Steam: {juego.Name}");

                    if (cerrarLauncher)
                    {
                        Debug.WriteLine($"🔒 Cerrando launcher por {juego.Name}");
                        // Runs only after Process.Start returned; if the start throws, the catch
                        // is reached and the launcher stays open.
                        LauncherShutdown.CloseLauncher();
                    }
                }
                else
                {
                    // Fallback por si algún día alguna entrada no trae AppId
                    if (!string.IsNullOrWhiteSpace(juego.ExePath) && File.Exists(juego.ExePath))
                    {
                        // The working directory is the executable's own folder, so relative paths
                        // used by the game resolve there.
                        Process.Start(new ProcessStartInfo
                        {
                            FileName = juego.ExePath,
                            WorkingDirectory = Path.GetDirectoryName(juego.ExePath)!,
                            UseShellExecute = true
                        });

                        Debug.WriteLine($"▶ Lanzando EXE: {juego.Name}");

                        if (cerrarLauncher)
                        {
                            Debug.WriteLine($"🔒 Cerrando launcher por {juego.Name}");
                            LauncherShutdown.CloseLauncher();
                        }
                    }
                    else
                    {
                        Debug.WriteLine($"⚠️ No se pudo lanzar {juego.Name}");
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from starting the process are only logged.
                Debug.WriteLine($"❌ Error al lanzar {juego.Name}: {ex.Message}");
            }
        }

        // Busca un juego por AppId en la lista en memoria
        private SteamGame? FindGameByAppId(string? appId)
            => string.IsNullOrWhiteSpace(appId)
               ? null
               : _juegosSteam.FirstOrDefault(x => x.AppId == appId);

        // Fallback por nombre (por si el ItemTemplate cambia mucho y no llega el Tag)
        private SteamGame? FindGameByName(string? name)
            => string.IsNullOrWhiteSpace(name)
               ? null
               : _juegosSteam.FirstOrDefault(x =>
                     string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));

        // Busca recursivamente el TB_Nombre dentro del template
        private static string? FindNameInTemplate(FrameworkElement? root)
        {
            // Follows only the first child at each level, for at most 25 levels. A TB_Nombre that
            // is not on this first-child path is missed, and null is returned.
            var cur = root;
            for (int i = 0; i < 25 && cur is not null; i++)
            {
                if (cur is TextBlock tb && tb.Name == "TB_Nombre")
                    return tb.Text;

                // salta al primer hijo (tu árbol es casi lineal)
                cur = Microsoft.UI.Xaml.Media.VisualTreeHelper.GetChildrenCount(cur) > 0
                        ? Microsoft.UI.Xaml.Media.VisualTreeHelper.GetChild(cur, 0) as FrameworkElement
                        : null;
            }
            return null;
        }

        // 🔁 Método para cargar una URL simple, sin JS
        private async Task CargarPaginaSteam(string appId)
        {
            // A blank AppId is ignored.
            if (string.IsNullOrWhiteSpace(appId))
                return;

            WebViewManager.Register(SteamWebView);

            // WebView2 is initialized only on first use; if that fails, the error is logged and no
            // navigation happens.
            if (SteamWebView.CoreWebView2 == null)
            {
                try
                {
                    await SteamWebView.EnsureCoreWebView2Async();
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine("❌ WebView2 init error: " + ex.Message);
                    return;
                }
            }

            var url = $"https://store.steampowered.com/app/{appId}";

            try
            {
                // Navigation errors are logged and not rethrown.
                SteamWebView.CoreWebView2.Navigate(url);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("❌ Error al navegar: " + ex.Message);
            }
        }
    }
}
