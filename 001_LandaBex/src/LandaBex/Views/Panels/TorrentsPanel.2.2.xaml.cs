/*
 * Shows one category of community-shared downloads at a time, with search, sorting, paging, a
 * detail panel, and importing an item into the local torrent lists. The category combo box resets
 * the paging state and reloads the shared items into Archivos, which IR_Compartidos displays.
 * Search and sorting never change Archivos; they bind IR_Compartidos to a new filtered or ordered
 * list instead. Paging counts _allItems and uses a zero-based page index. For administrators, the
 * right-click handler passes the clicked item to the delete menu. Cover images are downloaded or
 * read from disk and redrawn as 200x300 JPEG files in the temp folder.
 */
using LandaBex.Models;
using LandaBex.Services;
using LandaBex.Services.TorrentAPI;
using LandaBex.Repositories;
using Microsoft.UI;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using MonoTorrent;
using MonoTorrent.Client;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using WinIU3_Dalletro_Launcher.Services;
using WinIU3_Dalletro_Launcher.Services.Api;
using WinIU3_Dalletro_Launcher.Services.Info;
using Image = Microsoft.UI.Xaml.Controls.Image;

namespace LandaBex.Views.Panels
{
    public sealed partial class TorrentsPanel : Page, INotifyPropertyChanged
    {
        /// <summary>
        /// Used as the divisor in UpdatePageInfoText's ceiling division, so 101 items give (101 +
        /// 49) / 50 = 3 pages.
        /// </summary>
        private const int PageSize = 50;
        List<String> Categorias;

        /// <summary>
        /// Each imported download is added here and to _torrentsMaster together, so the two lists
        /// hold the same entries.
        /// </summary>
        private readonly ObservableCollection<TorrentDownload> _torrents;
        private readonly ObservableCollection<TorrentCategory> _categorias;
        private readonly List<TorrentDownload> _torrentsMaster = new();
        /// <summary>
        /// Its count decides the total number of pages. A category change clears it without a null
        /// check, so it must be assigned before the combo box selection can change.
        /// </summary>
        private List<CommunityDownloadItem> _allItems;

        /// <summary>
        /// The paging handlers treat this as zero-based: Prev stops at 0, Next stops at totalPages
        /// - 1, and the label adds one. A category change resets it to 0.
        /// </summary>
        private int _paginaActual = 1;
        /// <summary>
        /// Recomputed only in UpdatePageInfoText, so BTN_NextPage_Click compares against the value
        /// from the last label update.
        /// </summary>
        private int totalPages;
        /// <summary>
        /// Set to false while shared items reload and to true only after a successful reload, so it
        /// stays false when loading throws.
        /// </summary>
        private bool _compartidosCargados = false;
        /// <summary>
        /// Starts false, so the first sort click orders Z to A. Every click flips it.
        /// </summary>
        private bool ordenAsc;
        private readonly CommunityShareService _communityShareService = new();
        private readonly ArchivosApiClient _archivosApi = new();

        /// <summary>
        /// Reloads the selected category, or "Juegos PC" when nothing is selected, then binds
        /// IR_Compartidos back to Archivos. Rebinding drops any search filter or sort, because
        /// those bind a separate list. Any exception is shown in an error dialog.
        /// </summary>
        private async void BTN_Recargar_Click(object sender, RoutedEventArgs e)
        {
            this._compartidosCargados = false;
            SV_Torrents.Visibility = Visibility.Collapsed;
            GRD_Compartidos.Visibility = Visibility.Visible;
            try
            {
                if (CB_Categorias.SelectedItem != null)
                {
                    Archivos.Clear();
                    await CargarCompartidosAsync(CB_Categorias.SelectedItem.ToString());
                }
                else
                {
                    await CargarCompartidosAsync("Juegos PC");
                }
                IR_Compartidos.ItemsSource = Archivos;
                this._compartidosCargados = true;
            }
            catch (Exception ex)
            {
                await MostrarError("Error recargando compartidos: " + ex.Message);
            }
        }

        private void CB_Categorias_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Also returns when the selection is cleared, since SelectedItem is then null and not
            // a string.
            if (CB_Categorias.SelectedItem is not string categoriaSeleccionada) return;

            _compartidosCargados = false;
            _allItems.Clear();
            Archivos.Clear();
            _paginaActual = 0;
            SV_Torrents.Visibility = Visibility.Collapsed;
            GRD_Compartidos.Visibility = Visibility.Visible;
            // The result is not awaited, so the handler returns before the category's items have
            // loaded.
            CargarTorrents(CB_Categorias.SelectedItem.ToString());
        }
        private async Task GetCategorias()
        {
            // The combo box is bound to plain strings, which lets CB_Categorias_SelectionChanged
            // match SelectedItem as a string.
            Categorias = await _archivosApi.ObtenerCategoriasLegibles();

            CB_Categorias.ItemsSource = Categorias;
        }
        /// <summary>
        /// The button's Tag must hold the CommunityDownloadItem. A button whose Content is "Ver
        /// Torrents" opens the variants panel; any other content imports the item by its Id.
        /// </summary>
        private async void BTN_Añadir_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button btn) || btn.Tag is not CommunityDownloadItem item)
                return;
            if (item == null) return;

            // si solo quiere ver los torrents
            if (btn.Content as string == "Ver Torrents")
            {
                await MostrarVariantesAsync(item);
                return;
            }
            // Si lo que quiere es añadir los torrents, ejecutamos

            var td = await _communityShareService.ImportarATorrentsAsync(item.Id.ToString());
            // A null result means the import failed, and nothing is added to either list.
            if (td == null)
            {
                await MostrarError("Error al importar torrent desde la comunidad.");
                return;
            }
            _torrents.Add(td);
            _torrentsMaster.Add(td);

            // BTN_Volver_Click is called with a null sender and null args, so that handler must
            // not read them.
            BTN_Volver_Click(null, null);
            return;
        }
        private async void MF_Eliminar_Click(object sender, RoutedEventArgs e)
        {
            var mf = sender as MenuFlyoutItem;
            if (mf == null) return;
            // The item arrives as CommandParameter, which Card_ContextRequested sets before the
            // menu opens.
            var item = mf.CommandParameter as CommunityDownloadItem;
            if (item == null) return;

            // Because Close is the default button, pressing Enter cancels instead of deleting.
            var dialog = new ContentDialog
            {
                Title = "Eliminar compartido",
                Content = $"¿Quitar \"{item.Titulo}\" de la comunidad?",
                PrimaryButtonText = "Eliminar",
                CloseButtonText = "Cancelar",
                DefaultButton = ContentDialogButton.Close,
                XamlRoot = this.XamlRoot
            };
            var result = await dialog.ShowAsync();
            if (result != ContentDialogResult.Primary) return;

            // Actualizar la API remota - borrar el compartido
            await _communityShareService.RevocarAsync(item.Id.ToString());
            // Runs after the remote share is revoked and removes the torrent by its file name.
            await _communityShareService.BorrarTorrentFisicamente(item.TorrentFilename);
            await MostrarOk($"Compartido \"{item.Titulo}\" eliminado.");
        }
        private void BTN_Ordenar_Click(object sender, RoutedEventArgs e)
        {
            // Both branches sort the whole Archivos collection, so the sorted list replaces any
            // search-filtered view. The button text shows the order the next click will apply.
            if (ordenAsc)
            {
                IR_Compartidos.ItemsSource = Archivos.OrderBy(a => a.Titulo).ToList();
                this.BTN_Ordenar.Content = "Ordenar Z → A";
            }
            else
            {
                IR_Compartidos.ItemsSource = Archivos.OrderByDescending(a => a.Titulo).ToList();
                this.BTN_Ordenar.Content = "Ordenar A → Z";
            }
            ordenAsc = !ordenAsc; // alternamos
        }
        private void Card_ContextRequested(UIElement sender, ContextRequestedEventArgs args)
        {
            // Expulsa automáticamente a invitados y usuarios que no son admin
            if (!Session.EsAdmin)
            {
                // Marking the event handled stops the context flyout from opening for non-admin
                // users.
                args.Handled = true;
                return;
            }

            // El sender es el Card (Border). Obtenemos su DataContext
            if (sender is not FrameworkElement card) return;
            if (card.DataContext is not CommunityDownloadItem item) return;

            // Busca el MenuFlyout asociado a este Card
            if (card.ContextFlyout is not MenuFlyout flyout) return;

            // Asignar el item a todos los MenuFlyoutItem
            foreach (var menuItem in flyout.Items.OfType<MenuFlyoutItem>())
            {
                // Every item in the menu gets the card's data item, so MF_Eliminar_Click knows
                // which shared download to remove.
                menuItem.CommandParameter = item;
            }
        }
        private void TB_Buscar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Both the query and each title are lowercased, so the match ignores case; for example
            // "ZEL" matches "Zelda". Text that is empty or only whitespace rebinds Archivos
            // itself.
            string texto = TB_Buscar.Text.ToLower();
            IR_Compartidos.ItemsSource =
                string.IsNullOrWhiteSpace(texto)
                ? Archivos
                : Archivos.Where(a => a.Titulo.ToLower().Contains(texto)).ToList();

        }
        private void GuardarOrdenCategorias()
        {
            // Persists the current order of _categorias through TorrentCategoryStore.
            TorrentCategoryStore.Guardar(_categorias);
        }
        private void ScrollCompartidosArriba()
        {
            // Passing null keeps the horizontal offset and the zoom. The view scrolls to vertical
            // offset 0 with animation, because disableAnimation is false.
            SV_Compartidos?.ChangeView(null, 0, null, false);
        }

        private async void BTN_NextPage_Click(object sender, RoutedEventArgs e)
        {
            // With totalPages = 3, index 2 is the last page, and the click does nothing there.
            if (_paginaActual + 1 >= totalPages) return;
            _paginaActual++;
            await CargarPaginaActualAsync();
            // Updated after loading the page, which also recomputes totalPages from _allItems.
            UpdatePageInfoText();
            ScrollCompartidosArriba();
        }

        private async void BTN_PrevPage_Click(object sender, RoutedEventArgs e)
        {
            // Index 0 is the first page, so the click does nothing there.
            if (_paginaActual <= 0) return;
            _paginaActual--;
            await CargarPaginaActualAsync();
            UpdatePageInfoText();
            ScrollCompartidosArriba();
        }

        private async void ScrollCompartidos_ViewChanged(object sender, ScrollViewerViewChangedEventArgs e)
        {
            ScrollViewer sv = (ScrollViewer)sender;
            if (sv.VerticalOffset >= (sv.ScrollableHeight - 200))
            {
            }
        }

        private void MostrarPanelVariantes()
        {
            GRD_Compartidos.Visibility = Visibility.Visible;
            // Opens the right-hand detail column at 600 pixels, which requires GRD_Compartidos to
            // have at least two column definitions.
            this.GRD_Compartidos.ColumnDefinitions[1].Width = new GridLength(600);
            GRD_Detalle.Visibility = Visibility.Visible;
        }
        private async Task MostrarVariantesAsync(CommunityDownloadItem item)
        {
            // Mostrar panel derecho
            MostrarPanelVariantes();

            /// Cargar las variantes el item ///
            var clienteUrl = $"{ApiConfig.BaseUrl}/api/archivos/nombre/variantes/{Uri.EscapeDataString(item.Titulo)}";
            // Variants are looked up by the item's title, escaped so that spaces and symbols
            // survive in the URL path.
            var response = await ApiServiceHttpClient._archivosApi.GetAsync(clienteUrl);
            if (response.IsSuccessStatusCode)
            {
                var resultado = await response.Content.ReadFromJsonAsync<List<CommunityDownloadItem>>();
                if (resultado is not null)
                {
                    // A one-entry result leaves IR_VariantesCompartido as it was. Any other count,
                    // including zero, is bound.
                    if (resultado.Count == 1)
                    {
                    }
                    else
                    {
                        IR_VariantesCompartido.ItemsSource = resultado;
                    }
                }
            }

            /// Cargar los datos en ADN del item ///
            var clienteUrl2 = $"{ApiConfig.BaseUrl}/api/archivos/adn/{item.Id}";
            var res = await ApiServiceHttpClient._archivosApi.GetAsync(clienteUrl2);
            if (item != null)
            {
                // The placeholder cover is shown first and stays in place when the returned data
                // has no urlPortada.
                GRD_Portada.Visibility = Visibility.Visible;
                IMG_Portada.Source = new BitmapImage(new Uri("ms-appx:///Assets/noCover.jpg"));
                IMG_Fondo.Source = new BitmapImage(new Uri("ms-appx:///Assets/noCover.jpg"));

                ArchivosADN? DatosADN = null;
                try
                {
                    var respuesta = await ApiServiceHttpClient._archivosApi.GetAsync(clienteUrl2);
                    if (respuesta.IsSuccessStatusCode)
                        DatosADN = await respuesta.Content.ReadFromJsonAsync<ArchivosADN>();
                }
                catch (Exception ex)
                {
                    Debug.WriteLine($"[ERROR_TORRENTSPANEL_ADN] -> {ex.Message}");
                }
                TB_Nombre.Text = item.Nombre;
                if (DatosADN != null && !string.IsNullOrEmpty(DatosADN.urlPortada))
                {
                    // Returns an absolute temp-file path, which the Uri constructor accepts. The
                    // cover and the background both use the same 200x300 file.
                    string urlPortada = DatosADN.urlPortada;
                    string path = await Task.Run(() => DescargarImagenTemporal(urlPortada));
                    IMG_Portada.Source = new BitmapImage(new Uri(path));
                    IMG_Fondo.Source = new BitmapImage(new Uri(path));
                }
            }
            else
            {
                IMG_Portada.Source = new BitmapImage(new Uri("ms-appx:///Assets/noCover.jpg"));
                IMG_Fondo.Source = new BitmapImage(new Uri("ms-appx:///Assets/noCover.jpg"));

            }

        }
        private async void Imagen_Tapped(object sender, TappedRoutedEventArgs e)
        {
            if (sender is not Grid grid) return;
            if (grid.Children.FirstOrDefault() is not FrameworkElement fe) return;
            // The id comes from the Tag of the grid's first child, which can be an int or a
            // numeric string. A result of 0 means no usable id was found.
            int id = 0;
            if (fe.Tag != null)
            {
                // El tag es int
                if (fe.Tag is int)
                {
                    id = (int)fe.Tag;
                }
                // El tag es string
                else if (fe.Tag is string && int.TryParse((string)fe.Tag, out int parsed))
                {
                    id = parsed;
                }
            }

            if (id != 0)
            {
                ArchivosADN? datosADN = null;
                datosADN = await _archivosApi.ObtenerADNAsync(id);
                try
                {
                    var clienteUrl = $"{ApiConfig.BaseUrl}/api/categorias";
                    using var http = new HttpClient();
                    // Loads the category list, which is passed to ArchivoModal together with the
                    // file data.
                    var categorias = await http.GetFromJsonAsync<List<DRF_Categoria>>(clienteUrl);

                    ArchivoModal modal = new ArchivoModal(datosADN, categorias) { Text = "", XamlRoot = this.XamlRoot, };
                    await modal.ShowAsync();
                    return;
                }
                catch (Exception ex)
                {
                    // Failures go only to the debug output; the user sees no dialog.
                    Debug.WriteLine($"[ERROR_TORRENTSPANEL_IMG_TAPPED] -> {ex.Message}");
                    return;
                }
            }
            else
            {
                Debug.WriteLine("[ERROR_TORRENTSPANEL_IMG_TAPPED_ID_NO_FOUND] -> ¿La ID es 0?");
                return;
            }
        }
        private async void Card_Loaded(object sender, RoutedEventArgs e)
        {
            // Only cards whose item has Archivos set and whose template contains IMG_Descargado
            // are checked.
            if (sender is FrameworkElement card &&
                card.DataContext is CommunityDownloadItem item &&
                item.Archivos &&
                card.FindName("IMG_Descargado") is Image imgDescargado)
            {
                var estado = await _communityShareService.ObtenerEstadoAsync(item);

                // The badge is shown only for the Importado status; every other status collapses
                // it, which also resets a badge left visible earlier.
                if (estado == CommunityShareService.ItemStatus.Importado)
                    imgDescargado.Visibility = Visibility.Visible;
                else
                    imgDescargado.Visibility = Visibility.Collapsed;
            }
        }

        private void IMG_PointerEntered(object? sender, PointerRoutedEventArgs e)
        {
            if (sender is not Image img) return;
            if (img.Parent is not Border border) return;

            // The Image is wrapped in a Border with ScaleTransform
            if (border.RenderTransform is ScaleTransform st)
            {
                st.ScaleX = 1.05;
                st.ScaleY = 1.05;

                border.BorderThickness = new Thickness(2);
                border.BorderBrush = new SolidColorBrush(Colors.DodgerBlue);
                img.Opacity = 0.9;
            }
        }

        private void IMG_PointerExited(object? sender, PointerRoutedEventArgs e)
        {
            if (sender is not Image img) return;
            if (img.Parent is not Border border) return;

            if (border.RenderTransform is ScaleTransform st)
            {
                st.ScaleX = 1;
                st.ScaleY = 1;

                // A thickness of 0 hides the border; the brush itself is left set.
                border.BorderThickness = new Thickness(0);
                img.Opacity = 1;
            }
        }

        /// <summary>
        /// Plays a press-and-bounce effect: the border scales to 0.95, then 1.05, then 1, with 70
        /// ms between steps, about 140 ms in total. It does nothing without a ScaleTransform.
        /// </summary>
        private async Task DoClickFeedbackAsync(Border border)
        {
            var st = border.RenderTransform as ScaleTransform;
            if (st != null)
            {
                st.ScaleX = 0.95;
                st.ScaleY = 0.95;

                await Task.Delay(70);

                st.ScaleX = 1.05;
                st.ScaleY = 1.05;

                await Task.Delay(70);

                st.ScaleX = 1;
                st.ScaleY = 1;
            }
        }

        /// <summary>
        /// Throws ArgumentException for an empty path and FileNotFoundException for a missing file.
        /// Each call writes a new, uniquely named JPEG to the temp folder, which this method never
        /// deletes.
        /// </summary>
        public static string CrearPortada200x300DesdeArchivo(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
                throw new ArgumentException("Ruta vacía", nameof(filePath));

            if (!File.Exists(filePath))
                throw new FileNotFoundException("No existe la imagen", filePath);

            string basePath = Path.GetTempPath();
            string nombre = "cover_" + Guid.NewGuid().ToString("N") + ".jpg";
            string output = Path.Combine(basePath, nombre);

            using (System.Drawing.Image original = System.Drawing.Image.FromFile(filePath))
            using (Bitmap final = CrearPortada200x300(original))
            {
                final.Save(output, ImageFormat.Jpeg);
            }

            return output;
        }

        /// <summary>
        /// Scales with the larger of the two ratios so the image covers the whole 200x300 frame,
        /// then centers it and crops the overflow. For example, a 400x400 image gets sx 0.5, sy
        /// 0.75 and scale 0.75, so it is drawn at 300x300 at x = -50, and 50 pixels are cut from
        /// each side. The black fill shows only where rounding leaves gaps.
        /// </summary>
        private static Bitmap CrearPortada200x300(System.Drawing.Image img)
        {
            Bitmap bmp = new Bitmap(200, 300);

            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.Clear(Color.Black);

                float sx = 200f / img.Width;
                float sy = 300f / img.Height;
                float scale = Math.Max(sx, sy);

                int newW = (int)(img.Width * scale);
                int newH = (int)(img.Height * scale);

                int x = (200 - newW) / 2;
                int y = (300 - newH) / 2;

                g.DrawImage(img, x, y, newW, newH);
            }

            return bmp;
        }
        /// <summary>
        /// Downloads the image bytes and stretches them to exactly 200x300, unlike
        /// CrearPortada200x300, which crops to keep the proportions. The result is saved as a
        /// uniquely named JPEG in the temp folder, and the path is returned.
        /// </summary>
        public static string DescargarImagenTemporal(string url)
        {
            string basePath = Path.GetTempPath();
            string nombre = "cover_" + Guid.NewGuid().ToString("N") + ".jpg";
            string output = Path.Combine(basePath, nombre);
            using (HttpClient hh = new HttpClient())
            {
                var dataImg = hh.GetByteArrayAsync(url).Result;
                using (var ms = new MemoryStream(dataImg))
                using (System.Drawing.Image img = System.Drawing.Image.FromStream(ms))
                using (Bitmap bmp = new Bitmap(200, 300))
                {
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        // Calidad alta
                        g.InterpolationMode = InterpolationMode.HighQualityBicubic;

                        // Dibuja la imagen escalada a exactamente 200x300
                        // Permite distorsión (deforma) si su relación no es 2:3
                        g.DrawImage(img, 0, 0, 200, 300);

                        // Guardar final
                        bmp.Save(output, ImageFormat.Jpeg);
                    }
                }
            }
            return output;
        }
        private async Task MostrarOk(string msg)
        {
            // WinUI allows only one ContentDialog open at a time, so this must not be called while
            // another dialog from this page is showing.
            var dlg = new ContentDialog
            {
                Title = "Éxito",
                Content = $"{msg}",
                CloseButtonText = "Cerrar",
                XamlRoot = this.XamlRoot
            };
            await dlg.ShowAsync();
        }
        private async Task MostrarError(string msg)
        {
            var dlg = new ContentDialog
            {
                Title = "Error",
                Content = $"{msg}",
                CloseButtonText = "Cerrar",
                XamlRoot = this.XamlRoot
            };
            await dlg.ShowAsync();
        }

        // ================= PageInfoText =================
        public string PageInfoText
        {
            get => (string)GetValue(PageInfoTextProperty);
            set => SetValue(PageInfoTextProperty, value);
        }
        /// <summary>
        /// The default text is shown until UpdatePageInfoText runs for the first time.
        /// </summary>
        public static readonly DependencyProperty PageInfoTextProperty =
            DependencyProperty.Register(
                nameof(PageInfoText),
                typeof(string),
                typeof(TorrentsPanel),
                new PropertyMetadata("Página 1 / 1")
            );

        private void UpdatePageInfoText()
        {
            int totalItems = _allItems?.Count ?? 0;
            // Ceiling division: 0 items give 0 pages and "Página 0 / 0". 120 items give 3 pages,
            // and page index 1 shows "Página 2 / 3".
            totalPages = totalItems == 0 ? 0 : (totalItems + PageSize - 1) / PageSize;

            PageInfoText = totalPages == 0
                ? $"Página 0 / 0"
                : $"Página {_paginaActual + 1} / {totalPages}";
        }

        // ================= INotifyPropertyChanged =================
        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for plain properties. PageInfoText is a dependency property, so
        /// it notifies bindings without this method.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    }

}
