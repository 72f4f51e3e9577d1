/*
 * Code-behind for a page that hosts a WebView2 and a side panel of streaming platforms grouped
 * into sections. The web view comes from TvFullScreenManager, which also shows and closes it full
 * screen on the monitor picked in CB_Screens. Sections and platforms live in the shared
 * TvHelper.Secciones collection: the handlers add, edit, delete and drag platforms there by name,
 * compared case-insensitively, then persist through TvHelper and call RefreshSecciones to rebuild
 * SeccionesRepeater. Tapping a platform or using the URL box navigates the web view, and
 * NavigationStarting copies each new address back into TxtUrlNav.
 */
using CommunityToolkit.WinUI;
using LandaBex.Helpers;
using LandaBex.Models;
using LandaBex.Views.Popups;
using Microsoft.UI;
using Microsoft.UI.Input;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.Web.WebView2.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Windows.UI;
using WinUIEx;
using Window = Microsoft.UI.Xaml.Window;

namespace LandaBex.Views.Panels
{
    public sealed partial class TvPanel : Page
    {

        private Window _floatingWindow;
        private Popups.FullScreen _floatingPage;
        private DispatcherTimer _floatingWatchdog;

        private Grid _originalParent;
        private int _originalRow;
        private int _originalColumn;

        public WebView2 TvWebView { get; private set; }

        public TvPanel()
        {
            // Must run first so that the named XAML elements used below, such as TvWebContainer,
            // SeccionesRepeater and CB_Screens, exist.
            InitializeComponent();

            try
            {
                // The web view is created or placed by the manager inside TvWebContainer, and the
                // returned instance is the one every handler uses. If any step in this block
                // throws, the exception is only written to debug output and the steps after it are
                // skipped.
                TvWebView = TvFullScreenManager.AttachToPanel(TvWebContainer);
                TvWebView.DefaultBackgroundColor =
                    ColorHelper.FromArgb(255, 42, 42, 42); // color por defecto antes de cargar HTML

                // This collection stays bound as ItemsSource, and RefreshSecciones later reassigns
                // the same object to the repeater.
                var secciones = TvHelper.CargarSecciones();
                SeccionesRepeater.ItemsSource = secciones;

                // Keeps the address box in step with every navigation, including ones started by
                // links inside the page.
                TvWebView.NavigationStarting += PreviewWeb_NavigationStarting;

                // 🖥 Detectar pantallas
                CargarPantallasDisponibles();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Error inicializando TvPanel: " + ex);
            }
        }


        // 👉 LATERAL RETRÁCTIL
        private bool isSmall = false;
        /// <summary>
        /// Toggles the side column between 80 and 200 pixels. Column and panel are set together so
        /// the panel never overflows or underfills its column, and the arrow glyph shows which way
        /// the next click will move it.
        /// </summary>
        private void BtnCambiarAncho_Click(object sender, RoutedEventArgs e)
        {
            if (!isSmall)
            {
                RightColumn.Width = new GridLength(80);
                RightPanel.Width = 80;
                isSmall = true;
                BT_Desplazar.Content = "⯇";
            }
            else
            {
                RightColumn.Width = new GridLength(200);
                RightPanel.Width = 200;
                isSmall = false;
                BT_Desplazar.Content = "⯈";
            }
        }

        // 👉 DETECTAR PANTALLAS DISPONIBLES
        private void CargarPantallasDisponibles()
        {
            // Items are cleared first so a repeated call does not duplicate entries. The list
            // order matches the display order, so the combo index is the display index later
            // passed to ShowFullscreen. Example: a second 1920x1080 monitor is listed as "Pantalla
            // 2  (1920x1080)".
            var displays = DisplayArea.FindAll();
            CB_Screens.Items.Clear();

            for (int i = 0; i < displays.Count; i++)
            {
                var area = displays[i];
                string nombre = $"Pantalla {i + 1}  ({area.OuterBounds.Width}x{area.OuterBounds.Height})";
                CB_Screens.Items.Add(nombre);
            }

            // With no displays found, SelectedIndex stays at -1.
            if (displays.Count > 0)
                CB_Screens.SelectedIndex = 0;
        }

        private void BtnFullscreen_Click(object sender, RoutedEventArgs e)
        {
            // Sends the raw combo index, which is -1 when nothing is selected.
            TvFullScreenManager.ShowFullscreen(CB_Screens.SelectedIndex);
        }

        private void BtnCerrarFullscreen_Click(object sender, RoutedEventArgs e)
        {
            TvFullScreenManager.CloseFullscreen();
        }

        /// <summary>
        /// Hosts are matched as whole strings, so a subdomain such as m.youtube.com is not in this
        /// list.
        /// </summary>
        private static readonly string[] DominiosPermitidos = new[]
        {
            "twitch.tv", "www.twitch.tv", "youtube.com", "www.youtube.com",
            "netflix.com", "www.netflix.com"
        };

        private bool EsAnuncioONoPermitido(string uri)
        {
            try
            {
                var parsed = new Uri(uri);
                var host = parsed.Host;
                bool permitido = DominiosPermitidos.Contains(host, StringComparer.OrdinalIgnoreCase);
                if (!permitido) return true;

                if (host.Contains("doubleclick") || host.Contains("ads.") || parsed.AbsoluteUri.Contains("utm_"))
                    return true;

                return false;
            }
            catch { return true; }
        }

        public static ObservableCollection<TvPlataforma> Plataformas { get; set; }
        private async void AddItem_Tapped(object sender, TappedRoutedEventArgs e)
        {
            // The TvEdit control is the dialog body. Its section list is loaded before showing so
            // the user can pick an existing section.
            var editor = new TvEdit();
            editor.CargarSecciones(); // 👈 carga todas las secciones existentes

            var dialog = new ContentDialog
            {
                Title = "Añadir plataforma",
                Content = editor,
                PrimaryButtonText = "Guardar",
                CloseButtonText = "Cancelar",
                DefaultButton = ContentDialogButton.Primary,
                XamlRoot = this.XamlRoot
            };

            var result = await dialog.ShowAsync();

            if (result == ContentDialogResult.Primary)
            {
                // The icon lookup runs before the platform is built, because IconPath is read from
                // the editor right after it.
                await editor.IntentarCargarIconoDesdeUrl();
                TvPlataforma nueva = new TvPlataforma()
                {
                    Nombre = editor.Nombre?.Trim(),
                    Url = editor.Url,
                    IconPath = editor.IconPath
                };

                // The target section is passed separately from the platform. The helper stores it,
                // and RefreshSecciones re-renders the panel.
                TvHelper.AñadirPlataforma(nueva, editor.Seccion);
                RefreshSecciones();
            }
        }

        private async void AddSection_Tapped(object sender, TappedRoutedEventArgs e)
        {
            var inputBox = new TextBox { PlaceholderText = "Nombre de la nueva sección..." };

            var dialog = new ContentDialog
            {
                Title = "Añadir nueva sección",
                Content = inputBox,
                PrimaryButtonText = "Guardar",
                CloseButtonText = "Cancelar",
                DefaultButton = ContentDialogButton.Primary,
                XamlRoot = this.XamlRoot
            };

            var result = await dialog.ShowAsync();

            if (result == ContentDialogResult.Primary)
            {
                var nombreSeccion = inputBox.Text?.Trim();
                // A blank or whitespace-only name is ignored, and the dialog closes with no
                // change.
                if (string.IsNullOrWhiteSpace(nombreSeccion)) return;

                TvHelper.AñadirSeccion(nombreSeccion);
                RefreshSecciones();

            }
        }
        private void EliminarSeccion_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag carries the section name. Deletion is delegated to TvHelper by that
            // name.
            if (sender is Button btn && btn.Tag is string nombreSeccion && !string.IsNullOrWhiteSpace(nombreSeccion))
            {
                TvHelper.EliminarSeccion(nombreSeccion);
                RefreshSecciones();
            }
        }
        /// <summary>
        /// Accepting Move is what allows a drop here. The target gets a faint cyan highlight (alpha
        /// 25 of 255) while the pointer is over it.
        /// </summary>
        private void Seccion_DragOver(object sender, DragEventArgs e)
        {
            e.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Move;

            // Feedback visual: resaltar la sección de destino
            if (sender is StackPanel panel)
                panel.Background = new SolidColorBrush(Windows.UI.Color.FromArgb(25, 0, 207, 255));
        }

        private async void Seccion_Drop(object sender, DragEventArgs e)
        {
            try
            {
                // The highlight from DragOver is cleared first, so it disappears even when the
                // drop is then ignored.
                if (sender is StackPanel panel)
                    panel.Background = new SolidColorBrush(Windows.UI.Color.FromArgb(0, 0, 0, 0));

                // Obtener el nombre de la plataforma que se movió
                string data = await e.DataView.GetTextAsync();
                // The payload is the platform name set in Plataforma_DragStarting. Empty text
                // means nothing usable was dragged.
                if (string.IsNullOrWhiteSpace(data)) return;

                // The panel's DataContext is the destination section object.
                if (sender is StackPanel stack && stack.DataContext is SeccionTv destino)
                {
                    System.Console.WriteLine($"📦 Soltado '{data}' sobre sección '{destino.Nombre}'");

                    // Buscar el objeto real
                    var origenSeccion = TvHelper.Secciones.FirstOrDefault(s => s.Plataformas.Any(p => p.Nombre.Equals(data, StringComparison.OrdinalIgnoreCase)));
                    if (origenSeccion == null) return;

                    var plataforma = origenSeccion.Plataformas
                        .FirstOrDefault(p => p.Nombre.Equals(data, StringComparison.OrdinalIgnoreCase));
                    if (plataforma == null) return;

                    // The platform is moved as an object: removed from the source, retagged, and
                    // added to the destination. Dropping onto its own section removes it and
                    // appends it again at the end.
                    origenSeccion.Plataformas.Remove(plataforma);
                    plataforma.Seccion = destino.Nombre;
                    destino.Plataformas.Add(plataforma);

                    // Changes are saved before the repeater is rebuilt, so the panel shows what
                    // was stored.
                    TvHelper.GuardarCambios();
                    RefreshSecciones();
                    System.Console.WriteLine($"✅ '{plataforma.Nombre}' movido a sección '{destino.Nombre}'");
                }
            }
            catch (Exception ex)
            {
                // Any failure, including reading the drag data, is only logged, and the
                // collections keep whatever state they had reached.
                System.Console.WriteLine($"❌ Error en drop: {ex.Message}");
            }
        }
        private void Plataforma_DragStarting(UIElement sender, DragStartingEventArgs args)
        {
            // Only the platform name from the Border's Tag travels in the drag package, so the
            // drop side has to look the object up again.
            if (sender is Border border && border.Tag is string nombre)
            {
                args.Data.SetText(nombre);
                args.Data.RequestedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Move;
                System.Console.WriteLine($"🎬 Arrastrando plataforma: {nombre}");
            }
        }

        private void Plataforma_DropCompleted(UIElement sender, DropCompletedEventArgs args)
        {
            System.Console.WriteLine("✅ Movimiento completado");
        }
        /// <summary>
        /// Hover feedback on the add-platform tile: lighter grey (60) on enter and the resting grey
        /// (37) on exit. The section tile and the item tiles below use the same pair of values.
        /// </summary>
        private void AddItem_PointerEntered(object s, PointerRoutedEventArgs e)
        {
            if (s is Border b)
                b.Background = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 60, 60, 60));
        }

        private void AddItem_PointerExited(object s, PointerRoutedEventArgs e)
        {
            if (s is Border b)
                b.Background = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 37, 37, 37));
        }

        private void AddSection_PointerEntered(object s, PointerRoutedEventArgs e)
        {
            if (s is Border b)
                b.Background = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 60, 60, 60));
        }

        private void AddSection_PointerExited(object s, PointerRoutedEventArgs e)
        {
            if (s is Border b)
                b.Background = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 37, 37, 37));
        }

        private void Item_PointerEntered(object sender, PointerRoutedEventArgs e)
        {
            if (sender is Border border)
                border.Background = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 60, 60, 60));
        }

        private void Item_PointerExited(object sender, PointerRoutedEventArgs e)
        {
            if (sender is Border border)
                border.Background = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 37, 37, 37));
        }

        private void TvItem_Tapped(object sender, TappedRoutedEventArgs e)
        {
            // The Border's Tag holds the platform name. The lookup searches every section.
            if (sender is Border border && border.Tag is string nombre)
            {
                // Buscar la plataforma seleccionada (de cualquier sección)
                var plataforma = TvHelper.Secciones
                    .SelectMany(s => s.Plataformas)
                    .FirstOrDefault(p => p.Nombre.Equals(nombre, StringComparison.OrdinalIgnoreCase));

                // Platforms that are missing or whose EsValida is false are ignored silently.
                if (plataforma == null || !plataforma.EsValida) return;

                // Navegar sin capturar HTML
                try
                {
                    // new Uri throws for a malformed or relative Url. The catch only logs it, and
                    // the web view stays where it was.
                    TvWebView.Source = new Uri(plataforma.Url);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.ToString());
                }
            }
        }


        /// <summary>
        /// Rebuilds the repeater after a data change. ItemsSource is cleared and the layout updated
        /// before the collection is assigned again, which makes the repeater drop and recreate its
        /// item elements. If the source was null, TvHelper.Secciones is bound instead.
        /// </summary>
        private void RefreshSecciones()
        {
            var secciones = SeccionesRepeater.ItemsSource;
            SeccionesRepeater.ItemsSource = null;
            SeccionesRepeater.UpdateLayout();
            SeccionesRepeater.ItemsSource = secciones ?? TvHelper.Secciones;
        }
        private async void EditarTv_ContextClick(object sender, RoutedEventArgs e)
        {
            // The menu item's Tag carries the platform name.
            if (!(sender is MenuFlyoutItem item && item.Tag is string nombre)) return;

            // The owning section is found first, so it is known when the platform has to be
            // removed from it on a section change.
            var seccionActual = TvHelper.Secciones.FirstOrDefault(s => s.Plataformas.Any(p => p.Nombre.Equals(nombre, StringComparison.OrdinalIgnoreCase)));

            var plataforma = seccionActual?.Plataformas
                .FirstOrDefault(p => p.Nombre.Equals(nombre, StringComparison.OrdinalIgnoreCase));
            if (plataforma == null) return;

            var editor = new TvEdit
            {
                Nombre = plataforma.Nombre,
                Url = plataforma.Url,
                IconPath = plataforma.IconPath
            };
            editor.CargarSecciones(); // 👈 muestra todas las secciones existentes
            // The platform's own Seccion value is preferred, and the name of the section that
            // holds it is the fallback.
            editor.Seccion = plataforma.Seccion ?? seccionActual?.Nombre;

            var dialog = new ContentDialog
            {
                Title = "Editar plataforma",
                Content = editor,
                PrimaryButtonText = "Guardar cambios",
                CloseButtonText = "Cancelar",
                DefaultButton = ContentDialogButton.Primary,
                XamlRoot = this.XamlRoot
            };

            var result = await dialog.ShowAsync();

            if (result == ContentDialogResult.Primary)
            {
                // A new icon is fetched only when the URL changed, compared case-insensitively,
                // and the editor has no icon path.
                if (!string.Equals(plataforma.Url, editor.Url, StringComparison.OrdinalIgnoreCase) && string.IsNullOrWhiteSpace(editor.IconPath))
                    await editor.IntentarCargarIconoDesdeUrl();

                var nuevoNombre = editor.Nombre?.Trim();
                // A blank name keeps the old one. A blank icon path also keeps the old icon below,
                // but Url is always overwritten.
                if (!string.IsNullOrWhiteSpace(nuevoNombre))
                    plataforma.Nombre = nuevoNombre;

                plataforma.Url = editor.Url;
                if (!string.IsNullOrWhiteSpace(editor.IconPath))
                    plataforma.IconPath = editor.IconPath;

                // The platform moves only when a non-blank section different from its current one
                // was chosen. A section that does not exist yet is created through TvHelper and
                // then looked up again to get its object.
                if (!string.IsNullOrWhiteSpace(editor.Seccion) && editor.Seccion != plataforma.Seccion)
                {
                    var nuevaSeccion = TvHelper.Secciones.FirstOrDefault(s => s.Nombre == editor.Seccion);
                    if (nuevaSeccion == null)
                    {
                        TvHelper.AñadirSeccion(editor.Seccion);
                        nuevaSeccion = TvHelper.Secciones.First(s => s.Nombre == editor.Seccion);
                    }

                    // The platform is removed from the old list and added to the new one, so it
                    // belongs to exactly one section afterwards.
                    seccionActual?.Plataformas.Remove(plataforma);
                    nuevaSeccion.Plataformas.Add(plataforma);
                    plataforma.Seccion = nuevaSeccion.Nombre;
                }

                // Saved even when only the name, URL or icon changed.
                TvHelper.GuardarCambios();
                RefreshSecciones();
                System.Console.WriteLine($"✏️ Editado: {plataforma.Nombre}");
            }
        }

        private async void EliminarTv_ContextClick(object sender, RoutedEventArgs e)
        {
            if (!(sender is MenuFlyoutItem item && item.Tag is string nombre)) return;

            // Close is the default button, so pressing Enter cancels instead of deleting.
            var dialog = new ContentDialog
            {
                Title = "Eliminar plataforma",
                Content = new TextBlock { Text = $"¿Seguro que deseas eliminar '{nombre}'?" },
                PrimaryButtonText = "Eliminar",
                CloseButtonText = "Cancelar",
                DefaultButton = ContentDialogButton.Close,
                XamlRoot = this.XamlRoot
            };

            var result = await dialog.ShowAsync();
            if (result == ContentDialogResult.Primary)
            {
                // Deletion is by name. TvHelper decides which entries match.
                TvHelper.EliminarPlataforma(nombre);
                RefreshSecciones();
                System.Console.WriteLine($"🗑️ Eliminada: {nombre}");
            }
        }
        private async void BtnGo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string url = TxtUrlNav.Text.Trim();
                if (!url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                    url = "https://" + url;

                // CoreWebView2 must be initialised before Navigate is called on it.
                await TvWebView.EnsureCoreWebView2Async();
                TvWebView.CoreWebView2.Navigate(url);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine($"❌ Error al navegar: {ex.Message}");
            }
        }

        private void BtnBack_Click(object sender, RoutedEventArgs e)
        {
            // The check prevents calling GoBack with an empty history. The forward button follows
            // the same pattern.
            if (TvWebView.CanGoBack)
                TvWebView.GoBack();
        }

        private void BtnForward_Click(object sender, RoutedEventArgs e)
        {
            if (TvWebView.CanGoForward)
                TvWebView.GoForward();
        }

        private void PreviewWeb_NavigationStarting(WebView2 sender, CoreWebView2NavigationStartingEventArgs args)
        {
            // The text box is updated through the page's DispatcherQueue, so the change runs on
            // the UI thread.
            this.DispatcherQueue.TryEnqueue(() =>
            {
                TxtUrlNav.Text = args.Uri;
            });
        }

    }
}
