/*
 * Runs the TV panel: an embedded WebView2 obtained from Helpers.TvFullScreenManager, plus a
 * sidebar of sections and platforms bound from Helpers.TvHelper. Every way of opening an address
 * (the constructor, Home, Go, Enter and tapping a platform) goes through Navegar, which normalizes
 * the text and fills the address box; NavigationStarting then writes each real navigation back
 * into it. The add, edit, delete and drag-drop handlers change the section and platform
 * collections held by TvHelper, save through it, and then call RefreshSecciones to rebuild the
 * sidebar. Platforms are identified by Nombre, carried in element Tags and in drag data, so the
 * first case-insensitive name match wins.
 */
using Microsoft.UI.Xaml;
using LandaBex.Views.Popups;
using Windows.ApplicationModel.DataTransfer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading;
using LandaBex.Models;
using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.Web.WebView2.Core;
using Windows.ApplicationModel.DataTransfer;





namespace LandaBex.Views.Panels
{
    public sealed partial class TvPanel : Page
    {

        /// <summary>
        /// Set only in the constructor from AttachToPanel rather than declared in XAML; it stays
        /// null if that call throws.
        /// </summary>
        public WebView2 TvWebView { get; private set; }
        /// <summary>
        /// Home address, loaded at startup and by the home button.
        /// </summary>
        private const string DefaultTvUrl = "https://watch.plex.tv";
        /// <summary>
        /// True while the sidebar is collapsed to 80 pixels; only BtnCambiarAncho_Click flips it.
        /// </summary>
        bool isSmall = false;



        private Window _floatingWindow;
        private Popups.FullScreen _floatingPage;

        private Microsoft.UI.Xaml.DispatcherTimer _floatingWatchdog;
        private Microsoft.UI.Xaml.Controls.Grid _originalParent;
        private int _originalRow;
        private int _originalColumn;


        public TvPanel()
        {
            // Runs first so that TvWebContainer and the other named elements exist before the
            // helper attaches the browser to them.
            this.InitializeComponent();
            // All setup shares one try, so a failure at any step skips the remaining steps,
            // including the first navigation, and is only written to debug output.
            try
            {
                // 🧠 Crear WebView2 en memoria desde el helper
                TvWebView = Helpers.TvFullScreenManager.AttachToPanel(TvWebContainer);

                // Opaque 42,42,42 is the same gray as the container's #2A2A2A background.
                TvWebView.DefaultBackgroundColor = Microsoft.UI.ColorHelper.FromArgb(255, 42, 42, 42);

                // Handlers look platforms up in TvHelper.Secciones while the repeater shows what
                // CargarSecciones returns, so edits appear in the view only when both refer to the
                // same collection.
                var secciones = Helpers.TvHelper.CargarSecciones();
                SeccionesRepeater.ItemsSource = secciones;

                // Subscribed before the first Navegar call so that the startup navigation also
                // updates the address box.
                TvWebView.NavigationStarting += PreviewWeb_NavigationStarting;
                // The screen list is built only here, so displays connected later do not appear
                // until the panel is created again.
                CargarPantallasDisponibles();

                // Navegar is async void and not awaited; its errors are caught inside it, not by
                // this try.
                Navegar(DefaultTvUrl);
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"Error inicializando TvPanel: {ex}");
            }
        }

        /// <summary>
        /// Both the column and the panel change together because the panel has its own fixed Width
        /// in XAML; changing only the column would leave a 200-wide panel clipped inside an 80-wide
        /// column.
        /// </summary>
        private void BtnCambiarAncho_Click(object sender, RoutedEventArgs e)
        {
            if (!isSmall)
            {
                RightColumn.Width  = new GridLength(80);
                RightPanel.Width = 80;

                isSmall = true;
                // The button swaps between two arrow glyphs to match the new state.
                BT_Desplazar.Content = new FontIcon { Glyph = "\uE76B", FontSize = 12 };
            }
            else
            {
                RightColumn.Width = new GridLength(200);
                RightPanel.Width = 200;

                isSmall = false;
                BT_Desplazar.Content = new FontIcon { Glyph = "\uE76C", FontSize = 12 };
            }
        }

        // ---------- Fullscreen ----------
        private void CargarPantallasDisponibles()
        {
            // The order returned here defines the indices shown in the combo box and later passed
            // to ShowFullscreen.
            var areas = DisplayArea.FindAll();

            CB_Screens.Items.Clear();

            for (int i = 0; i < areas.Count; i++)
            {
                var area = areas[i];

                // For example, the first display at 1920 by 1080 is listed as "Pantalla 1
                // (1920x1080)"; item position i always equals index i in areas.
                string nombre = $"Pantalla {i + 1}  ({area.OuterBounds.Width}x{area.OuterBounds.Height})";
                CB_Screens.Items.Add(nombre);
            }

            // With no displays the selection stays at -1.
            if (areas.Count > 0)
                CB_Screens.SelectedIndex = 0;
        }

        /// <summary>
        /// The combo's selected index is passed unchanged, so -1 reaches the helper when nothing is
        /// selected.
        /// </summary>
        private void BtnFullscreen_Click(object sender, RoutedEventArgs e)
        {
            // Usa el helper para crear la ventana conectada al WebView2
            Helpers.TvFullScreenManager.ShowFullscreen(CB_Screens.SelectedIndex);
        }

        private void BtnCerrarFullscreen_Click(object sender, RoutedEventArgs e)
        {
            Helpers.TvFullScreenManager.CloseFullscreen();
        }
        // ---------- Utilidades ----------
        private static string NormalizarUrl(string? rawUrl)
        {
            // Null, empty or whitespace input yields an empty string, which Navegar treats as
            // nothing to do.
            var url = rawUrl?.Trim();
            if (string.IsNullOrWhiteSpace(url))
                return string.Empty;

            if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) &&
                !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                url = "https://" + url;
            }

            return url;
        }

        private void BtnReload_Click(object? sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            try
            {
                // The null-conditional call does nothing if the browser was never attached.
                TvWebView?.Reload();
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error al recargar: " + ex.Message);
            }
        }

        private void BtnHome_Click(object? sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            // Reuses Navegar, so the address box is rewritten as well.
            Navegar(DefaultTvUrl);
        }




        private static readonly string[] DominiosPermitidos = new[]
{
    "twitch.tv", "www.twitch.tv",
    "youtube.com", "www.youtube.com",
    "netflix.com", "www.netflix.com"
};
        private bool EsAnuncioONoPermitido(string uri)
        {
            try
            {
                var parsed = new Uri(uri);
                var host = parsed.Host;
                // bloquear dominios no permitidos
                if (!DominiosPermitidos.Contains(host, StringComparer.OrdinalIgnoreCase)) return true;

                // ejemplos: patrones de anuncios
                if (host.Contains("doubleclick") || host.Contains("ads.") || parsed.AbsoluteUri.Contains("utm_"))
                    return true;

                return false;
            }
            catch
            {
                return true; // si no se puede parsear, bloqueamos
            }
        }


        public static ObservableCollection<TvPlataforma> Plataformas { get; set; }

        /// <summary>
        /// Detaching and reattaching the collection makes the repeater discard and rebuild every
        /// section element, so changes to items that may not raise change notifications still show.
        /// </summary>
        private void RefreshSecciones()
        {
            // 🔄 2️⃣ Romper enlace con el modelo actual
            var old = SeccionesRepeater.ItemsSource;
            // The current source is kept first; only when it was never set does the fallback to
            // TvHelper.Secciones apply.
            SeccionesRepeater.ItemsSource = null;

            // ⚙️ 3️⃣ Forzar re-construcción completa del layout
            SeccionesRepeater.UpdateLayout();

            // 🔁 4️⃣ Reconectar con la instancia estática (la del modelo)
            SeccionesRepeater.ItemsSource = old ?? Helpers.TvHelper.Secciones;
        }


        private void TvItem_Tapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            if (sender is Border border && border.Tag is string nombre)
            {
                // Searches every section and takes the first case-insensitive name match, so two
                // platforms whose names differ only in case always resolve to the first one.
                var plataforma = Helpers.TvHelper.Secciones
                    .SelectMany(s => s.Plataformas)
                    .FirstOrDefault(p => p.Nombre.Equals(nombre, StringComparison.OrdinalIgnoreCase));

                // 🚫 Si no existe o no es válida, no navega
                if (plataforma == null || !plataforma.EsValida)
                    return;

                // The stored Url is normalized by Navegar here, not when it is saved.
                Navegar(plataforma.Url);
            }
        }


        private void EliminarSeccion_Click(object sender, RoutedEventArgs e)
        {
            // The Tag holds the section name; in XAML the button is only visible while the
            // section's EstaVacia is true.
            if (sender is Button btn && btn.Tag is string nombre && !string.IsNullOrWhiteSpace(nombre))
            {
                Helpers.TvHelper.EliminarSeccion(nombre);
                RefreshSecciones();
            }
        }
        private void Plataforma_DragStarting(UIElement sender, DragStartingEventArgs args)
        {
            if (sender is Border border && border.Tag is string nombre)
            {
                // The payload is the platform name as plain text; Seccion_Drop reads it back with
                // GetTextAsync.
                args.Data.SetText(nombre);
                args.Data.RequestedOperation = DataPackageOperation.Move;
                Console.WriteLine("🎬 Arrastrando plataforma: " + nombre);
            }
        }

        private void Seccion_DragOver(object sender, DragEventArgs e)
        {
            // Any drag over a section is accepted as a move, including text from outside the app;
            // Seccion_Drop ignores text that names no platform.
            e.AcceptedOperation = DataPackageOperation.Move;

            // Semi-transparent tint (alpha 25) marks the section under the pointer.
            if (sender is StackPanel panel)
                panel.Background = new Microsoft.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(25, 0, 207, 255));
        }

        private async void Seccion_Drop(object sender, DragEventArgs e)
        {
            try
            {
                // The highlight is cleared before any early return, so a rejected drop still
                // removes it.
                if (sender is StackPanel panel)
                    panel.Background = new Microsoft.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(0, 0, 0, 0));

                // Text that matches no platform leaves seccionOrigen null below and the drop does
                // nothing.
                var data = await e.DataView.GetTextAsync();
                if (string.IsNullOrWhiteSpace(data))
                    return;

                // The section template binds its StackPanel's DataContext to the SeccionTv, which
                // identifies the target section.
                if (sender is StackPanel panel_sender && panel_sender.DataContext is Models.SeccionTv seccionDestino)
                {
                    Console.WriteLine($"📦 Soltado '{data}' sobre sección '{seccionDestino.Nombre}'");

                    var seccionOrigen = Helpers.TvHelper.Secciones
                        .FirstOrDefault(s => s.Plataformas.Any(p => p.Nombre.Equals(data, StringComparison.OrdinalIgnoreCase)));

                    if (seccionOrigen == null)
                        return;

                    var plataforma = seccionOrigen.Plataformas.FirstOrDefault(p => p.Nombre.Equals(data, StringComparison.OrdinalIgnoreCase));
                    if (plataforma == null)
                        return;

                    // Removing before adding means that dropping onto the platform's own section
                    // moves it to the end of that section instead of adding it twice.
                    seccionOrigen.Plataformas.Remove(plataforma);
                    plataforma.Seccion = seccionDestino.Nombre;
                    seccionDestino.Plataformas.Add(plataforma);

                    // Saving happens before the rebuild so the stored data and the view agree.
                    Helpers.TvHelper.GuardarCambios();
                    RefreshSecciones();

                    Console.WriteLine($"✅ '{plataforma.Nombre}' movido a sección '{seccionDestino.Nombre}'");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error en drop: " + ex.Message);
            }
        }

        /// <summary>
        /// Only logs; the move itself was already done in Seccion_Drop.
        /// </summary>
        private void Plataforma_DropCompleted(UIElement sender, DropCompletedEventArgs args)
        {
            Console.WriteLine("✅ Movimiento completado");
        }


        /// <summary>
        /// Hover color 60,60,60; the exit handlers restore 37,37,37, which is the XAML #252525
        /// starting background.
        /// </summary>
        private void AddItem_PointerEntered(object s, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            if (s is Microsoft.UI.Xaml.Controls.Border b)
                b.Background = new Microsoft.UI.Xaml.Media.SolidColorBrush(
                    Windows.UI.Color.FromArgb(255, 60, 60, 60));
        }
        private void AddItem_PointerExited(object s, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            if (s is Border b)
                b.Background = new Microsoft.UI.Xaml.Media.SolidColorBrush(
                    Windows.UI.Color.FromArgb(255, 37, 37, 37));
        }


        private void AddSection_PointerEntered(object s, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            if (s is Border b)
                b.Background = new Microsoft.UI.Xaml.Media.SolidColorBrush(
                    Windows.UI.Color.FromArgb(255, 60, 60, 60));
        }
        private void AddSection_PointerExited(object s, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            if (s is Border b)
                b.Background = new Microsoft.UI.Xaml.Media.SolidColorBrush(
                    Windows.UI.Color.FromArgb(255, 37, 37, 37));
        }




        // Hover individual (para plataformas)
        private void Item_PointerEntered(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            // Same hover colors as the add buttons, applied to each platform card.
            if (sender is Microsoft.UI.Xaml.Controls.Border b)
                b.Background = new Microsoft.UI.Xaml.Media.SolidColorBrush(
                    Windows.UI.Color.FromArgb(255, 60, 60, 60));
        }
        private void Item_PointerExited(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            if (sender is Microsoft.UI.Xaml.Controls.Border b)
                b.Background = new Microsoft.UI.Xaml.Media.SolidColorBrush(
                    Windows.UI.Color.FromArgb(255, 37, 37, 37));
        }


        private async void AddItem_Tapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            // The section list is loaded into the editor before the dialog shows it.
            var editor = new TvEdit();
            editor.CargarSecciones();

            var dlg = new Microsoft.UI.Xaml.Controls.ContentDialog
            {
                Title = "Añadir plataforma",
                Content = editor,
                PrimaryButtonText = "Guardar",
                CloseButtonText = "Cancelar",
                DefaultButton = Microsoft.UI.Xaml.Controls.ContentDialogButton.Primary,
                XamlRoot = this.XamlRoot
            };

            var result = await dlg.ShowAsync();

            if (result == Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
            {
                // Awaited before IconPath is read so that anything it sets goes into the new
                // platform; CancellationToken.None means this call adds no timeout of its own.
                await editor.IntentarCargarIconoDesdeUrl(CancellationToken.None);

                // Only the name is trimmed; the Url is stored as typed and normalized only when
                // navigated.
                var nueva = new TvPlataforma
                {
                    Nombre = editor.Nombre?.Trim(),
                    Url = editor.Url,
                    IconPath = editor.IconPath
                };

                // The chosen section goes to TvHelper separately from the platform object.
                LandaBex.Helpers.TvHelper.AñadirPlataforma(nueva, editor.Seccion);
                RefreshSecciones();
            }
        }

        private async void AddSection_Tapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            var txtNombre = new Microsoft.UI.Xaml.Controls.TextBox
            {
                PlaceholderText = "Nombre de la nueva sección...",
            };

            var dlg = new Microsoft.UI.Xaml.Controls.ContentDialog
            {
                Title = "Añadir nueva sección",
                Content = txtNombre,
                PrimaryButtonText = "Guardar",
                CloseButtonText = "Cancelar",
                DefaultButton = Microsoft.UI.Xaml.Controls.ContentDialogButton.Primary,
                XamlRoot = this.XamlRoot
            };

            var result = await dlg.ShowAsync();

            if (result == Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
            {
                // Trimmed, and a blank name is ignored, so cancelling or leaving the box empty
                // adds nothing.
                var nombre = txtNombre.Text?.Trim();

                if (!string.IsNullOrWhiteSpace(nombre))
                {
                    LandaBex.Helpers.TvHelper.AñadirSeccion(nombre);
                    RefreshSecciones();
                }
            }
        }




        private void BtnGo_Click(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            Navegar(TxtUrlNav.Text);
        }

        private void TxtUrlNav_KeyDown(object sender, Microsoft.UI.Xaml.Input.KeyRoutedEventArgs e)
        {
            if (e.Key == Windows.System.VirtualKey.Enter)
            {
                // Marked handled so Enter is not processed further by the TextBox.
                e.Handled = true;
                Navegar(TxtUrlNav.Text);
            }
        }


        private async void EditarTv_ContextClick(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            if (sender is not Microsoft.UI.Xaml.Controls.MenuFlyoutItem item || item.Tag is not string nombre)
                return;

            // Finds the containing section and then the platform by the same case-insensitive name
            // match used elsewhere.
            var seccion = Helpers.TvHelper.Secciones.FirstOrDefault(s => s.Plataformas.Any(p => p.Nombre.Equals(nombre, StringComparison.OrdinalIgnoreCase)));
            var tv = seccion?.Plataformas.FirstOrDefault(p => p.Nombre.Equals(nombre, StringComparison.OrdinalIgnoreCase));
            if (tv == null) return;

            var editor = new TvEdit
            {
                Nombre = tv.Nombre,
                Url = tv.Url,
                IconPath = tv.IconPath
            };

            editor.CargarSecciones();
            // Uses the platform's own Seccion, or the name of the section it was found in when
            // that is null.
            editor.Seccion = tv.Seccion ?? seccion?.Nombre;

            var dlg = new Microsoft.UI.Xaml.Controls.ContentDialog
            {
                Title = "Editar plataforma",
                Content = editor,
                PrimaryButtonText = "Guardar cambios",
                CloseButtonText = "Cancelar",
                DefaultButton = Microsoft.UI.Xaml.Controls.ContentDialogButton.Primary,
                XamlRoot = this.XamlRoot
            };

            var result = await dlg.ShowAsync();

            if (result == Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
            {
                // Compared ignoring case, so changing only the letter case of the URL does not
                // count as a change; the icon is fetched only when the URL changed and the icon
                // field is blank.
                var urlCambio = !string.Equals(tv.Url, editor.Url, StringComparison.OrdinalIgnoreCase);

                if (urlCambio && string.IsNullOrWhiteSpace(editor.IconPath))
                {
                    await editor.IntentarCargarIconoDesdeUrl(CancellationToken.None);
                }

                // A blank name or blank icon keeps the old value, but Url is always overwritten,
                // even with a blank one.
                var nuevoNombre = editor.Nombre?.Trim();
                if (!string.IsNullOrWhiteSpace(nuevoNombre))
                    tv.Nombre = nuevoNombre;

                tv.Url = editor.Url;

                if (!string.IsNullOrWhiteSpace(editor.IconPath))
                    tv.IconPath = editor.IconPath;

                // Section names are compared here with ordinal ==, unlike the case-insensitive
                // platform lookups.
                if (!string.IsNullOrWhiteSpace(editor.Seccion) && editor.Seccion != tv.Seccion)
                {
                    var nuevaSeccion = Helpers.TvHelper.Secciones.FirstOrDefault(s => s.Nombre == editor.Seccion);
                    // If no section has that exact name, one is created through TvHelper and then
                    // looked up again.
                    if (nuevaSeccion == null)
                    {
                        Helpers.TvHelper.AñadirSeccion(editor.Seccion);
                        nuevaSeccion = Helpers.TvHelper.Secciones.First(s => s.Nombre == editor.Seccion);
                    }

                    // Removes from the section found at the start of the handler, then adds to the
                    // target and records the new name on the platform.
                    seccion?.Plataformas.Remove(tv);
                    nuevaSeccion.Plataformas.Add(tv);
                    tv.Seccion = nuevaSeccion.Nombre;
                }

                // One save and one rebuild cover all the field and section changes above.
                Helpers.TvHelper.GuardarCambios();
                RefreshSecciones();
                Console.WriteLine($"✏️ Editado: {tv.Nombre}");
            }
        }

        private async void EliminarTv_ContextClick(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            if (sender is not Microsoft.UI.Xaml.Controls.MenuFlyoutItem item || item.Tag is not string nombre)
                return;

            var dlg = new Microsoft.UI.Xaml.Controls.ContentDialog
            {
                Title = "Eliminar plataforma",
                Content = new Microsoft.UI.Xaml.Controls.TextBlock { Text = $"¿Seguro que deseas eliminar '{nombre}'?" },
                PrimaryButtonText = "Eliminar",
                CloseButtonText = "Cancelar",
                DefaultButton = Microsoft.UI.Xaml.Controls.ContentDialogButton.Close,
                XamlRoot = this.XamlRoot
            };

            var result = await dlg.ShowAsync();

            if (result == Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
            {
                // Removal is by name through TvHelper, so the same first-match rule decides which
                // platform goes.
                Helpers.TvHelper.EliminarPlataforma(nombre);
                RefreshSecciones();
                Console.WriteLine($"🗑️ Eliminada: {nombre}");
            }
        }

        private async void Navegar(string? rawUrl)
        {
            try
            {
                var url = NormalizarUrl(rawUrl);
                // Blank input returns before the address box is touched.
                if (string.IsNullOrWhiteSpace(url))
                    return;

                // Actualizar barra
                TxtUrlNav.Text = url;

                // Esperar a que WebView2 esté listo y navegar de forma segura
                await TvWebView.EnsureCoreWebView2Async();
                // A malformed address makes Navigate throw; the catch logs it and the box keeps
                // the normalized text.
                TvWebView.CoreWebView2.Navigate(url);
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error al navegar: " + ex.Message);
            }
        }
        
        private void BtnBack_Click(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            // Guarded by CanGoBack so nothing happens at the start of history; forward uses the
            // same check.
            if (TvWebView.CanGoBack) TvWebView.GoBack();
        }

        private void BtnForward_Click(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            if (TvWebView.CanGoForward) TvWebView.GoForward();
        }
        private void PreviewWeb_NavigationStarting(Microsoft.UI.Xaml.Controls.WebView2 sender, Microsoft.Web.WebView2.Core.CoreWebView2NavigationStartingEventArgs args)
        {
            // Actualiza la barra de URL
            this.DispatcherQueue.TryEnqueue(() =>
            {
                TxtUrlNav.Text = args.Uri;
            });
        }
    }
}
