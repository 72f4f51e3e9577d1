/*
 * Lists the Epic games reported by EpicGamesService, lets the user launch one, and shows the Epic
 * store in an embedded WebView2. Construction starts loading the store front page, and Loaded
 * starts a scan. CargarJuegosAsync clears the list, attaches OnJuegoEncontrado to the service's
 * JuegoEncontrado event and awaits RefreshAsync. Each reported game is wrapped in a view model and
 * added through the UI dispatcher. Taps and launch buttons map an item back to a service game by
 * its display name, then either search the store for it or start its executable.
 */
using CommunityToolkit.WinUI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.Web.WebView2.Core;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using LandaBex.Helpers;
using LandaBex.Models;

namespace LandaBex.Views.Panels
{
    public sealed partial class EpicGamesPanel : Page
    {
        public ObservableCollection<EpicGameViewModel> JuegosEpic { get; } = new();
        /// <summary>
        /// Captured in the constructor, so it is the queue of the thread that built the page.
        /// OnJuegoEncontrado adds to JuegosEpic through it, whatever thread raises the event.
        /// </summary>
        private readonly DispatcherQueue _dispatcher = DispatcherQueue.GetForCurrentThread();

        public EpicGamesPanel()
        {
            InitializeComponent();
            Loaded += EpicGamesPanel_Loaded;
            Unloaded += (s, e) => EpicGamesService.JuegoEncontrado -= OnJuegoEncontrado;
            // The returned task is discarded. With the empty default name this registers the
            // WebView and opens the store front page.
            _ = CargarPaginaEpic();
        }

        private async void EpicGamesPanel_Loaded(object sender, RoutedEventArgs e)
        {
            await CargarJuegosAsync();
        }

        private async Task CargarJuegosAsync()
        {
            try
            {
                // The list is rebuilt only from the events raised during RefreshAsync.
                // EpicGamesService.Games is not read here.
                JuegosEpic.Clear();

                if (LoadingSpinner != null)
                {
                    LoadingSpinner.Visibility = Visibility.Visible;
                    LoadingSpinner.IsActive = true;
                }

                // Suscribirse al evento
                EpicGamesService.JuegoEncontrado -= OnJuegoEncontrado;
                // Removing the handler before adding it keeps it attached once, so repeated
                // refreshes do not add each game twice.
                EpicGamesService.JuegoEncontrado += OnJuegoEncontrado;

                // Escanear juegos Epic en background
                await EpicGamesService.RefreshAsync();

                // The handlers are async void and queue their Add calls, so some additions may
                // still be pending when this count is checked.
                if (JuegosEpic.Count == 0)
                    Debug.WriteLine("⚠️ No se encontraron juegos en Epic (¿revisa ruta de manifests?)");

                if (LoadingSpinner != null)
                {
                    LoadingSpinner.IsActive = false;
                    LoadingSpinner.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("❌ Error al cargar juegos Epic: " + ex.Message);
                if (LoadingSpinner != null)
                {
                    LoadingSpinner.IsActive = false;
                    LoadingSpinner.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// The view model is built on whatever thread raises the event, and only the Add is queued
        /// on the UI dispatcher. Errors are caught here because this async void handler has no
        /// caller that could observe them.
        /// </summary>
        private async void OnJuegoEncontrado(EpicGame juego)
        {
            try
            {
                EpicGameViewModel vm = new()
                {
                    Nombre = juego.DisplayName,
                    RutaExe = juego.ExePath,
                    Icono = juego.Icono
                };

                await _dispatcher.EnqueueAsync(() =>
                {
                    JuegosEpic.Add(vm);
                });
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"⚠️ Error creando VM de {juego.DisplayName}: {ex.Message}");
            }
        }

        private async void EpicItem_Tapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            var fe = sender as FrameworkElement;
            // The element's Tag is used first. Without one, its visual subtree is searched for the
            // TextBlock named TB_Nombre.
            var nombre = fe?.Tag as string ?? FindNameInTemplate(fe);
            var juego = FindGameByName(nombre);
            if (juego == null) return;

            await CargarPaginaEpic(juego.DisplayName);
        }

        /// <summary>
        /// Depth-first search that returns the text of the first match in child order, or null if
        /// there is none. A child that is not a FrameworkElement becomes null and ends that branch.
        /// </summary>
        private static string? FindNameInTemplate(FrameworkElement? root)
        {
            if (root == null) return null;
            if (root.Name == "TB_Nombre" && root is TextBlock tb)
                return tb.Text;

            var count = Microsoft.UI.Xaml.Media.VisualTreeHelper.GetChildrenCount(root);
            for (int i = 0; i < count; i++)
            {
                var child = Microsoft.UI.Xaml.Media.VisualTreeHelper.GetChild(root, i) as FrameworkElement;
                var found = FindNameInTemplate(child);
                if (found != null) return found;
            }
            return null;
        }

        private async Task CargarPaginaEpic(string displayName = "")
        {
            // An empty or whitespace name shows the store front page. Any other name runs a store
            // search, and only this search path catches exceptions.
            if (string.IsNullOrWhiteSpace(displayName))
            {
                WebViewManager.Register(EpicWebView);

                // CoreWebView2 stays null until EnsureCoreWebView2Async completes, so Navigate
                // must wait for it.
                if (EpicWebView.CoreWebView2 == null)
                {
                    await EpicWebView.EnsureCoreWebView2Async();
                }

                // Cargar portada de Epic Games Store
                string url = "https://store.epicgames.com/";
                EpicWebView.CoreWebView2.Navigate(url);
            }
            else
            {
                try
                {
                    if (EpicWebView.CoreWebView2 == null)
                    {
                        await EpicWebView.EnsureCoreWebView2Async();
                    }

                    // Escaping keeps spaces and symbols intact in the query, for example "Rocket
                    // League" becomes q=Rocket%20League.
                    var query = Uri.EscapeDataString(displayName);
                    var url = $"https://store.epicgames.com/browse?q={query}";
                    EpicWebView.CoreWebView2.Navigate(url);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("❌ Error al cargar página Epic: " + ex.Message);
                }
            }
        }

        private void LaunchGame_Click(object sender, RoutedEventArgs e)
        {
            var fe = sender as FrameworkElement;
            string? nombre = fe?.Tag as string;
            var juego = FindGameByName(nombre);
            if (juego == null)
            {
                Debug.WriteLine($"⚠️ No se encontró el juego '{nombre}'");
                return;
            }

            try
            {
                // The game is started only when its executable path exists. Otherwise the case is
                // only logged.
                if (!string.IsNullOrEmpty(juego.ExePath) && System.IO.File.Exists(juego.ExePath))
                {
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = juego.ExePath,
                        WorkingDirectory = System.IO.Path.GetDirectoryName(juego.ExePath),
                        UseShellExecute = true
                    });
                }
                else
                {
                    Debug.WriteLine($"⚠️ {juego.DisplayName} no tiene ejecutable directo, debe iniciarse desde Epic Launcher.");
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"❌ Error ejecutando {juego.DisplayName}: {ex.Message}");
            }
        }

        private async void BT_Refrescar_Click(object sender, RoutedEventArgs e)
        {
            await CargarJuegosAsync();
        }

        private void Item_PointerEntered(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            // The hover shade is RGB 60,60,60, and Item_PointerExited restores 37,37,37.
            if (sender is Border c)
                c.Background = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 60, 60, 60));
        }

        private void Item_PointerExited(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            if (sender is Border c)
                c.Background = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 37, 37, 37));
        }

        /// <summary>
        /// Matching ignores case, and the first game in Games wins when names repeat. Empty names
        /// and names with no match return null.
        /// </summary>
        private EpicGame FindGameByName(string? name)
        {
            if (string.IsNullOrWhiteSpace(name)) return null;
            return EpicGamesService.Games.FirstOrDefault(x => string.Equals(x.DisplayName, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
