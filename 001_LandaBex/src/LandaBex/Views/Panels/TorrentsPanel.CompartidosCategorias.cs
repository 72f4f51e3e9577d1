/*
 * Browses community downloads for one category, shown a page at a time, and turns cover images
 * into 200x300 JPEG files. A category load fetches the items, sorts them newest first and resets
 * to the first page. Each page load preloads the cover images before it fills Archivos, and a
 * version counter drops pages that a newer request has replaced. Search and sort only give the
 * repeater a new list built from Archivos. Admins get a per-card menu, and the add button either
 * shows variants or imports the item into both torrent lists.
 */
using LandaBex.Models;
using LandaBex.Services;
using LandaBex.Services.TorrentAPI;
using LandaBex.Helpers;
using MonoTorrent.Client;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using WinIU3_Dalletro_Launcher.Services.Api;
using WinIU3_Dalletro_Launcher.Services.Info;
using WinUIEx;

namespace LandaBex.Views.Panels;

public sealed partial class TorrentsPanel : Page, INotifyPropertyChanged
{
    private async Task CargarCompartidosAsync(string categoria)
    {
        // A null result becomes an empty list, so later paging and counting code never sees a null
        // _allItems.
        var items = await _archivosApi.ListarPorCategoriaAsync(categoria);

        _allItems = (items ?? new List<CommunityDownloadItem>())
            .OrderByDescending(x => x.CreadoEn)
            .ToList();

        // The page index goes back to zero here because the previous index may be past the end of
        // the new list.
        _paginaActual = 0;

        // Clearing before the images load means the old category's cards are gone while the new
        // page is being prepared.
        Archivos.Clear();
        await CargarPaginaActualAsync();
        UpdatePageInfoText();
    }
    private string ObtenerCategoriaCompartidosSeleccionada()
    {

        // The selected item wins, then any typed text, and the default is used only when both are
        // blank.
        if (CB_Categorias.SelectedItem is string categoria &&
            !string.IsNullOrWhiteSpace(categoria))
        {
            return categoria;
        }

        if (!string.IsNullOrWhiteSpace(CB_Categorias.Text))
            return CB_Categorias.Text;

        // valor por defecto para carga inicial
        return "Juegos PC";
    }



    private async Task CargarPaginaActualAsync()
    {
        // Every call takes a new version number, and the checks against _pageVersion use it to
        // drop stale results. For example, two quick page clicks take versions 1 and 2, and when
        // the first call finishes _pageVersion is already 2, so it returns without touching
        // Archivos.
        var myVersion = Interlocked.Increment(ref _pageVersion);

        var pageItems = _allItems
            .Skip(_paginaActual * PageSize)
            .Take(PageSize)
            .ToList();

        await CargarImagenesAntesDeMostrarAsync(pageItems, myVersion);

        // A newer request started while images were loading, so this page's items must not replace
        // the newer ones.
        if (myVersion != _pageVersion)
            return;

        Archivos.Clear();

        foreach (var item in pageItems)
            Archivos.Add(item);

        UpdatePageInfoText();
    }

    private async Task CargarImagenesAntesDeMostrarAsync(
       IReadOnlyList<CommunityDownloadItem> items,
       int version)
    {
        // At most six items are processed at a time, and the semaphore is disposed only after
        // WhenAll has finished every task.
        using var sem = new SemaphoreSlim(6);

        IEnumerable<Task> tareas = items.Select(async item =>
        {
            await sem.WaitAsync();

            try
            {
                // Items with no image URL are skipped, but the finally block still releases their
                // slot.
                if (string.IsNullOrWhiteSpace(item.ImagenUrl))
                    return;

                // The version is checked again after waiting for a slot, so queued items of a
                // stale page do no work.
                if (version != _pageVersion)
                    return;

                string full;

                var uri = new Uri(item.ImagenUrl, UriKind.RelativeOrAbsolute);

                if (uri.IsAbsoluteUri && uri.IsFile)
                {
                    var localPath = uri.LocalPath;
                    if (!File.Exists(localPath))
                        return;

                    full = localPath;
                }
                else
                {
                    // Tu valor puede venir como "covers/x.jpg" o URL absoluta.
                    // Si viene relativo, lo montamos con URI base.
                    full = uri.IsAbsoluteUri
                        ? uri.AbsoluteUri
                        : new Uri(new Uri(Config.LOGIN_BASE_BETA + "/"), item.ImagenUrl).AbsoluteUri;
                }

                var bmp = new BitmapImage(new Uri(full));
                // This check runs after the bitmap is created, so an item from a replaced page is
                // left untouched.
                if (version != _pageVersion)
                    return;

                item.CargarImagenDesdeUrl(null, bmp, 200, 300);
            }
            catch
            {
                // ignorar error de imagen
            }
            finally
            {
                // Releasing in finally frees the slot on every early return and on any exception
                // swallowed above.
                sem.Release();
            }
        });

        await System.Threading.Tasks.Task.WhenAll(tareas);
    }

    private async void BTN_Recargar_Click(object sender, RoutedEventArgs e)
    {
        // The flag is set back to true only after a successful reload, so a failure leaves the
        // list marked as not loaded.
        _compartidosCargados = false;

        SV_Torrents.Visibility = Visibility.Collapsed;
        GRD_TopTorrents.Visibility = Visibility.Collapsed;
        GRD_Compartidos.Visibility = Visibility.Visible;

        try
        {
            Archivos.Clear();
            await CargarCompartidosAsync(ObtenerCategoriaCompartidosSeleccionada());
            // Reassigning Archivos also removes any sorted or filtered list that the search box or
            // sort button had bound.
            IR_Compartidos.ItemsSource = Archivos;
            _compartidosCargados = true;
        }
        catch (Exception ex)
        {
            await MostrarError("Error recargando compartidos: " + ex.Message);
        }
    }

    private void CB_Categorias_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Only string items count as a selection, which also ignores the event when the selection
        // is cleared.
        if (CB_Categorias.SelectedItem is not string categoriaSeleccionada)
            return;

        _compartidosCargados = false;

        // The items, the visible list and the page index are all reset before loading, so no cards
        // or page number from the old category remain.
        _allItems.Clear();          // Se vacía TODO tu caché actual
        Archivos.Clear();           // Se limpia lo visible
        _paginaActual = 0;          // Se regresa a página 1 

        SV_Torrents.Visibility = Visibility.Collapsed;
        GRD_TopTorrents.Visibility = Visibility.Collapsed;
        GRD_Compartidos.Visibility = Visibility.Visible;

        _ = CargarTorrents(CB_Categorias.SelectedItem.ToString());
    }

    private async Task GetCategorias()
    {
        Categorias = await _archivosApi.ObtenerCategoriasLegibles();
        CB_Categorias.ItemsSource = Categorias;
    }


    private async void BTN_Añadir_Click(object sender, RoutedEventArgs e)
    {
        // The button's Tag must carry the card's item, otherwise the click does nothing.
        if (sender is not Button btn || btn.Tag is not CommunityDownloadItem item)
            return;

        // ⚠️ Ahora el botón hace 2 cosas según el texto
        if (btn.Content?.ToString() == "Ver Torrents")
        {
            await MostrarVariantesAsync(item);
            return;
        }
        // The item is imported by its Id in string form, and a null result counts as failure.
        TorrentDownload td =
            await _communityShareService.ImportarATorrentsAsync(item.Id.ToString());

        if (td == null)
        {
            await MostrarError("Error al importar torrent desde la comunidad.");
            return;
        }

        // The new download goes into both _torrents and _torrentsMaster.
        _torrents.Add(td);
        _torrentsMaster.Add(td);

        // The back handler is called with a null sender and null args.
        BTN_Volver_Click(null, null);
    }

    private void BTN_Ordenar_Click(object sender, RoutedEventArgs e)
    {
        if (ordenAsc)
        {
            // The sorted list is a snapshot of the current page only, and a later reload or search
            // binds a different list.
            IR_Compartidos.ItemsSource = Archivos.OrderBy(a => a.Titulo).ToList();
            BTN_Ordenar.Content = "Ordenar Z → A";
        }
        else
        {
            IR_Compartidos.ItemsSource = Archivos.OrderByDescending(a => a.Titulo).ToList();
            BTN_Ordenar.Content = "Ordenar A → Z";
        }

        // The flag flips after each click, so clicks alternate between ascending and descending
        // order by Titulo.
        ordenAsc = !ordenAsc;
    }

    private void Card_ContextRequested(UIElement sender, Microsoft.UI.Xaml.Input.ContextRequestedEventArgs args)
    {

        if (Session.EsAdmin == false)
        {
            // Marking the request handled keeps the card's context flyout from opening for
            // non-admins.
            args.Handled = true;
        }
        else
        {
            if (sender is not FrameworkElement fe)
                return;

            if (fe.DataContext is not CommunityDownloadItem item)
                return;

            if (fe.ContextFlyout is not MenuFlyout mf)
                return;

            // Each menu entry gets the card's item as its command parameter, so the commands act
            // on the card that was right-clicked.
            foreach (var entry in mf.Items.OfType<MenuFlyoutItem>())
            {
                entry.CommandParameter = item;
            }
        }
    }

    private void TB_Buscar_TextChanged(object sender, TextChangedEventArgs e)
    {
        // The search ignores case by lowering both sides, and it filters only the items of the
        // current page held in Archivos.
        var texto = TB_Buscar.Text.ToLower();

        IR_Compartidos.ItemsSource = string.IsNullOrWhiteSpace(texto)
            ? Archivos
            : Archivos.Where(a => a.Titulo.ToLower().Contains(texto)).ToList();
    }



    private void GuardarOrdenCategorias()
    {
        TorrentCategoryStore.Guardar(_categorias);
    }



    private void ScrollCompartidosArriba()
    {
        // A vertical offset of 0 scrolls to the top, with animation turned off, and nothing
        // happens if the scroll viewer is null.
        SV_Compartidos?.ChangeView(null, 0, null, false);
    }



    private async void BTN_NextPage_Click(object sender, RoutedEventArgs e)
    {
        // totalPages comes from the last UpdatePageInfoText call, so when there are zero pages
        // this always returns early.
        if (_paginaActual + 1 >= totalPages)
            return;

        // The index is changed before the load because CargarPaginaActualAsync reads _paginaActual
        // to choose its slice.
        _paginaActual++;
        await CargarPaginaActualAsync();
        UpdatePageInfoText();
        ScrollCompartidosArriba();
    }

    private async void BTN_PrevPage_Click(object sender, RoutedEventArgs e)
    {
        if (_paginaActual <= 0)
            return;

        _paginaActual--;
        await CargarPaginaActualAsync();
        UpdatePageInfoText();
        ScrollCompartidosArriba();
    }

    private async void ScrollCompartidos_ViewChanged(object sender, ScrollViewerViewChangedEventArgs e)
    {
    }

    private void MostrarPanelVariantes()
    {
        GRD_Compartidos.Visibility = Visibility.Visible;

        // Columna 1 = derecha → SE EXPANDE
        GRD_Compartidos.ColumnDefinitions[1].Width = new GridLength(600);
        GRD_Detalle.Visibility = Visibility.Visible;
    }

    private void IMG_PointerEntered(object sender, PointerRoutedEventArgs e)
    {
        // The hover effect runs only when the image sits directly inside a Border whose
        // RenderTransform is a ScaleTransform, and otherwise nothing changes.
        if (sender is Microsoft.UI.Xaml.Controls.Image img &&
            img.Parent is Border b &&
            b.RenderTransform is ScaleTransform st)
        {
            st.ScaleX = 1.05;
            st.ScaleY = 1.05;
            b.BorderThickness = new Thickness(2);
            b.BorderBrush = new Microsoft.UI.Xaml.Media.SolidColorBrush(Microsoft.UI.Colors.DodgerBlue);
            img.Opacity = 0.9;
        }
    }

    private void IMG_PointerExited(object sender, PointerRoutedEventArgs e)
    {
        if (sender is Microsoft.UI.Xaml.Controls.Image img &&
           img.Parent is Border b &&
           b.RenderTransform is ScaleTransform st)
        {
            st.ScaleX = 1.0;
            st.ScaleY = 1.0;
            // The brush set on enter is kept, and a zero thickness hides it.
            b.BorderThickness = new Thickness(0);
            img.Opacity = 1.0;
        }
    }

    private async Task DoClickFeedbackAsync(Border border)
    {
        var transform = border.RenderTransform;

        // The border shrinks to 0.95, grows to 1.05 and settles at 1.0, about 140 ms in all, and
        // nothing happens without a ScaleTransform.
        if (transform is ScaleTransform st)
        {
            st.ScaleX = 0.95;
            st.ScaleY = 0.95;
            await Task.Delay(70);

            st.ScaleX = 1.05;
            st.ScaleY = 1.05;
            await Task.Delay(70);

            st.ScaleX = 1.0;
            st.ScaleY = 1.0;
        }
    }

    /// <summary>
    /// Crea una copia temporal de la imagen con tamaño exacto 200x300.
    /// Devuelve la ruta de la copia temporal.
    /// </summary>
    public static string CrearPortada200x300DesdeArchivo(string filePath)
    {
        if (string.IsNullOrWhiteSpace(filePath))
            throw new ArgumentException("Ruta vacía", nameof(filePath));

        if (!File.Exists(filePath))
            throw new FileNotFoundException("No existe la imagen", filePath);

        string tempFolder = Path.GetTempPath();
        // The GUID name keeps calls from overwriting each other's files, and the caller is left to
        // delete the temp file.
        string tempName = "cover_" + Guid.NewGuid().ToString("N") + ".jpg";
        string tempPath = Path.Combine(tempFolder, tempName);

        // The using blocks release the source file and both bitmaps once the JPEG is saved.
        using (var original = System.Drawing.Image.FromFile(filePath))
        using (var resized = CrearPortada200x300(original))
        {
            resized.Save(tempPath, System.Drawing.Imaging.ImageFormat.Jpeg);
        }

        return tempPath; // ← ESTA es la ruta que debes pasar al torrent
    }

    private static System.Drawing.Bitmap CrearPortada200x300(System.Drawing.Image img)
    {
        var bmp = new System.Drawing.Bitmap(200, 300);

        using (var g = System.Drawing.Graphics.FromImage(bmp))
        {
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            // Fondo negro
            g.Clear(System.Drawing.Color.Black);

            // Taking the larger ratio makes the image cover the whole 200x300 area, and the
            // overflow is centred and cut off. For example, a 400x400 image gives max(0.5, 0.75) =
            // 0.75, which is drawn at 300x300 with x = -50 and y = 0, so 50 pixels are cut from
            // each side.
            float scale = Math.Max(
                (float)200 / img.Width,
                (float)300 / img.Height
            );

            int newW = (int)(img.Width * scale);
            int newH = (int)(img.Height * scale);

            // A negative offset means that side is cropped, and the black fill shows only where
            // truncation leaves a gap.
            int x = (200 - newW) / 2;
            int y = (300 - newH) / 2;

            g.DrawImage(img, x, y, newW, newH);
        }

        return bmp;
    }

    public static string DescargarImagenTemporal(string url)
    {
        string tempFolder = Path.GetTempPath();
        // 1. Nombre temporal
        string tempName = "cover_" + Guid.NewGuid().ToString("N") + ".jpg";
        string tempPath = Path.Combine(tempFolder, tempName);

        byte[] bytes;

        // 2. Leer imagen
        if (File.Exists(url))
        {
            bytes = File.ReadAllBytes(url);
        }
        else
        {
            using (var http = new HttpClient())
                bytes = http.GetByteArrayAsync(url).Result;
        }

        // 3. Procesar imagen
        using (var ms = new MemoryStream(bytes))
        using (var original = System.Drawing.Image.FromStream(ms))
        using (var resized = new System.Drawing.Bitmap(200, 300))
        {
            using (var g = System.Drawing.Graphics.FromImage(resized))
            {
                g.InterpolationMode =
                    System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

                // The image is stretched to exactly 200x300 without keeping its aspect ratio,
                // unlike CrearPortada200x300, which crops.
                g.DrawImage(original, 0, 0, 200, 300);
                resized.Save(tempPath,
                    System.Drawing.Imaging.ImageFormat.Jpeg);
            }
        }

        return tempPath;
    }
    #region Propiedades (paginado)

    /// <summary>
    /// The value is read and written through the page's dependency property storage, so bindings
    /// see each update.
    /// </summary>
    public string PageInfoText
    {
        get => (string)GetValue(PageInfoTextProperty);
        set => SetValue(PageInfoTextProperty, value);
    }

    public string TopPageInfoText
    {
        get => (string)GetValue(TopPageInfoTextProperty);
        set => SetValue(TopPageInfoTextProperty, value);
    }

    public string ArchiveStatusText
    {
        get => (string)GetValue(ArchiveStatusTextProperty);
        set => SetValue(ArchiveStatusTextProperty, value);
    }

    private void UpdatePageInfoText()
    {
        int totalItems = _allItems?.Count ?? 0;

        // Ceiling division gives the page count.
        totalPages = totalItems == 0
            ? 0
            : (totalItems + PageSize - 1) / PageSize;

        // "Página 1" es la más reciente
        // Página N es la más antigua
        PageInfoText = totalPages == 0
            ? "Página 0 / 0"
            : $"Página {_paginaActual + 1} / {totalPages}";
    }

    private void UpdateTopPageInfoText()
    {
        int totalItems = _topAllItems?.Count ?? 0;

        // Ceiling division with 24 items per page, so 50 items give (50 + 23) / 24 = 3 pages.
        _topTotalPages = totalItems == 0
            ? 0
            : (totalItems + 24 - 1) / 24;

        TopPageInfoText = _topTotalPages == 0
            ? "Página 0 / 0"
            : $"Página {_topPaginaActual + 1} / {_topTotalPages}";
    }

    private void OnPropertyChanged(string propertyName)
    {
        // Listeners are notified with the given property name, and nothing happens when there are
        // none.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public event PropertyChangedEventHandler PropertyChanged;

    #endregion

    /// <summary>
    /// Monitor object for the static collections below. It is static, so a lock on it blocks across
    /// every TorrentsPanel instance, not just one page. Dictionary and HashSet do no
    /// synchronization of their own, so any code that reaches them from more than one thread needs
    /// a shared lock like this.
    /// </summary>
    private static readonly object TopStateLock = new();
    /// <summary>
    /// Static string-to-string map, so its entries outlive any single page instance and a newly
    /// created panel sees what earlier ones stored. Keys are unique: assigning through the indexer
    /// to an existing key overwrites its value, while Add with the same key throws.
    /// </summary>
    private static readonly Dictionary<string, string> TopProcessingStates = new();
    /// <summary>
    /// Static set of string ids shared by all page instances. HashSet.Add returns false when the id
    /// is already present, so a caller can use the return value to tell a first insertion from a
    /// duplicate without a separate lookup.
    /// </summary>
    private static readonly HashSet<string> TopDownloadingIds = new();

    /// <summary>
    /// Backing registration for the PageInfoText caption. Using nameof ties the registered name to
    /// the wrapper property, so renaming one renames the other. Until something assigns a value,
    /// readers get the metadata default "Página 0 / 0". Because this is a dependency property,
    /// bound targets are told about changes by the property system rather than by PropertyChanged.
    /// </summary>
    public static readonly DependencyProperty PageInfoTextProperty =
        DependencyProperty.Register(
            nameof(PageInfoText),
            typeof(string),
            typeof(TorrentsPanel),
            new PropertyMetadata("Página 0 / 0"));

    /// <summary>
    /// Same pattern as PageInfoTextProperty, for the top-torrents paging caption, with the same
    /// "Página 0 / 0" default. It is a separate registration, so the two paging captions can show
    /// different pages at once.
    /// </summary>
    public static readonly DependencyProperty TopPageInfoTextProperty =
        DependencyProperty.Register(
            nameof(TopPageInfoText),
            typeof(string),
            typeof(TorrentsPanel),
            new PropertyMetadata("Página 0 / 0"));

    /// <summary>
    /// Holds the Archive.org status line. Its default is the search prompt, which stays until code
    /// assigns another string, for example during or after a search.
    /// </summary>
    public static readonly DependencyProperty ArchiveStatusTextProperty =
        DependencyProperty.Register(
            nameof(ArchiveStatusText),
            typeof(string),
            typeof(TorrentsPanel),
            new PropertyMetadata("Busca software o juegos en Archive.org."));


    internal static bool IsHttpUrl(global::System.String url) {
        global::System.Uri uri;
        return global::System.Uri.TryCreate(url, UriKind.Absolute, out uri)
            && (uri.Scheme == global::System.Uri.UriSchemeHttp
                || uri.Scheme == global::System.Uri.UriSchemeHttps);
    }

    /// <summary>
    /// Stops and drops the timer so it stops reading TorrentService while the page is not shown;
    /// Loaded builds a new one.
    /// </summary>
    private void TorrentsPanel_Unloaded(object sender, RoutedEventArgs e)
    {
        if (_timer != null)
        {
            _timer.Stop();
            _timer.Tick -= Timer_Tick;
            _timer = null;
        }
    }
    /// <summary>
    /// Uploads a local torrent to the community server as a base64 payload, with its image when one
    /// exists on disk.
    /// </summary>
    private async Task<bool> Compartir(TorrentDownload item)
    {
        try
        {
            // The file is looked up by the item's Id, not by its title.
            string torrentPath = TorrentPaths.GetTorrentFile(item.Id);

            if (!File.Exists(torrentPath))
            {
                await MostrarError("❌ No se encontró el archivo .torrent.");
                return false;
            }
            // Cargar el .torrent como bytes (igual que en NewsManagementWindow)
            byte[] torrentBytes = await File.ReadAllBytesAsync(torrentPath);
            string torrentBase64 = Convert.ToBase64String(torrentBytes);

            string imageBase64 = "";
            string imageName = "";

            // Only an existing local file is attached; any other ImageUrl leaves the image fields
            // as empty strings.
            if (!string.IsNullOrWhiteSpace(item.ImageUrl) && File.Exists(item.ImageUrl))
            {
                // Imagen local
                imageBase64 = Convert.ToBase64String(File.ReadAllBytes(item.ImageUrl));
                imageName = Path.GetFileName(item.ImageUrl);
            }
            
            var payload = new TorrentSharePayload
            {
                Title = item.Title,
                EncryptedTorrentBase64 = torrentBase64,
                TorrentFileName = Path.GetFileName(torrentPath),
                ImageBase64 = imageBase64,
                ImageFileName = imageName,
                Categoria = item.Category,
                ArchivoPadreId = item.ArchivoPadreId,
                Tipo = item.Tipo,
                Compartir = true

            };
            // Usar el mismo cliente que en NewsManagementWindow donde SI funciona
            var api = new ArchivosApiClient(new HttpClient());
            var result = await api.SubirAsync(payload);
            // A null result is the only failure the API reports here; on success nothing is shown and
            // true is returned.
            if (result is null)
            {
                await MostrarError("❌ Error al compartir el torrent en la API.");
                return false;
            }
            return true;
        }
        catch (Exception ex)
        {
            await MostrarError("❌ Error al compartir torrent: " + ex.Message);
            return false;
        }
    }
    /// <summary>
    /// Runs every 500 ms on the UI thread and copies live values onto every master item, including
    /// those hidden by the current filter.
    /// </summary>
    private void Timer_Tick(object sender, object e)
    {
        // Actualizar estados reales desde TorrentService
        TorrentService.ActualizarEstados();

        foreach (var uiItem in _torrentsMaster)
        {
            // Items are matched by Id, so the UI objects and TorrentService's own entries can be
            // different instances.
            var real = TorrentService.Descargas.FirstOrDefault(x => x.Id == uiItem.Id);
            if (real != null)
            {
                uiItem.State = real.State;
                uiItem.Progress = real.Progress;
                uiItem.Seeds = real.Seeds;
                uiItem.Peers = real.Peers;
                uiItem.TimeRemaining = real.TimeRemaining;
                uiItem.EstadoDescripcion = real.EstadoDescripcion;
                uiItem.DownloadSpeed = real.DownloadSpeed;
                // 🔥 ACCIÓN ENABLED AQUÍ
                if (real.State == TorrentState.Stopping)
                {
                    // The action button stays disabled only while the torrent is stopping, so a
                    // second start or pause cannot be sent during that step.
                    uiItem.AccionEnabled = false;
                }
                else
                {
                    uiItem.AccionEnabled = true; 
                }
            }
            else
            {
                // An item the service no longer tracks is shown as stopped, with a placeholder
                // time remaining.
                uiItem.State = TorrentState.Stopped;
                uiItem.EstadoDescripcion = "Parado";
                uiItem.TimeRemaining = "--:--:--";

            }

            // notificar cambios en UI
            uiItem.NotifyUI();
        }
    }
    // ⭐ Método para asignar categoría
    private async Task AsignarCategoriaMaster(TorrentDownload torrent, string categoria)
    {
        // Looks the torrent up in the master list by Id so the instance that gets changed and
        // saved is the one the rows show.
        if (torrent == null) return;

        var master = _torrentsMaster.FirstOrDefault(t => t.Id == torrent.Id);
        if (master == null) return;

        master.Category = categoria;

        // Saving runs off the UI thread; the category is already set in memory before it starts.
        await Task.Run(() =>
        {
            TorrentLocalStore.AsignarCategoriaTorrent(master);
        });
    }
    /// <summary>
    /// Rebuilds the visible list from the master list; null, blank or "Local Torrents" show
    /// everything.
    /// </summary>
    private void AplicarFiltroCategoria(string Category)
    {
        _torrents.Clear();

        // Only "Local Torrents" is special; "Descargando" and "Completado" pass through as plain
        // names and show only torrents whose Category equals that text.
        if (string.IsNullOrWhiteSpace(Category) || Category == "Local Torrents")
        {
            // Mostrar TODOS los torrents
            foreach (var t in _torrentsMaster)
                _torrents.Add(t);

            return;
        }

        // Mostrar solo los de la categoría seleccionada
        var filtrados = _torrentsMaster
            .Where(t => string.Equals(t.Category, Category, StringComparison.OrdinalIgnoreCase))
            .ToList();

        foreach (var t in filtrados)
            _torrents.Add(t);
    }
    /// <summary>
    /// Choosing any category also leaves the community view and shows the local list.
    /// </summary>
    private void LV_Categorias_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        GRD_Compartidos.Visibility = Visibility.Collapsed;

        SV_Torrents.Visibility = Visibility.Visible;
        if (LV_Categorias.SelectedItem is TorrentCategory cat)
        {
            AplicarFiltroCategoria(cat.Name);
        }
        else
        {
            // Nada seleccionado → mostrar todos
            AplicarFiltroCategoria(null);
        }
    }
    private void Torrent_RightTapped(object sender, RightTappedRoutedEventArgs e)
    {
        if (sender is FrameworkElement fe &&
            fe.DataContext is TorrentDownload torrent)
        {
            _torrentSeleccionado = torrent;
        }
    }
    /// <summary>
    /// The category submenu is rebuilt on every opening so it lists the current categories,
    /// including the built-in ones.
    /// </summary>
    private void TorrentContextFlyout_Opening(object sender, object e)
    {
        if (sender is not MenuFlyout flyout)
            return;

        // Este valor ya fue guardado en Torrent_RightTapped
        var torrent = _torrentSeleccionado;

        // With no right-tapped torrent the submenu is left unchanged.
        if (torrent is null)
            return;

        // Buscar el subitem
        var subItem = flyout.Items.OfType<MenuFlyoutSubItem>().FirstOrDefault();
        if (subItem is null)
            return;

        // Cleared first so entries from the previous opening do not pile up.
        subItem.Items.Clear();

        // ⭐ Opción: quitar categoría
        var remove = new MenuFlyoutItem
        {
            Text = "Sin categoría",
            Command = AsignarCategoriaCommand,
            CommandParameter = ""
        };
        remove.Click += AsignarCategoria_Click;
        subItem.Items.Add(remove);

        // ⭐ Categorías disponibles
        foreach (var cat in _categorias)
        {
            // Tag and DataContext carry the category and torrent for AsignarCategoria_Click; the
            // command reads the category from CommandParameter instead.
            var item = new MenuFlyoutItem
            {
                Text = cat.Name,
                Tag = cat.Name,
                DataContext = torrent
            };

            item.Command = AsignarCategoriaCommand;
            item.CommandParameter = cat.Name;

            subItem.Items.Add(item);
        }
    }
    /// <summary>
    /// Sets and saves the category taken from the item's Tag; a missing Tag clears it to an empty
    /// string.
    /// </summary>
    private void AsignarCategoria_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not MenuFlyoutItem item)
            return;

        var torrent = item.DataContext as TorrentDownload;
        if (torrent == null)
            return;

        string categoria = item.Tag?.ToString() ?? "";
        torrent.Category = categoria;

        TorrentLocalStore.AsignarCategoriaTorrent(torrent);
    }
    /// <summary>
    /// Command handler for the submenu entries: a null parameter becomes an empty category. The
    /// visible list is not refiltered here, so a moved torrent stays on screen until the filter
    /// next runs.
    /// </summary>
    private void AsignarCategoria_Executed(XamlUICommand sender, ExecuteRequestedEventArgs args)
    {
        if (_torrentSeleccionado == null)
            return;

        string categoria = args.Parameter?.ToString() ?? "";

        _torrentSeleccionado.Category = categoria;
        TorrentLocalStore.AsignarCategoriaTorrent(_torrentSeleccionado);
    }
    /// <summary>
    /// Same flow as BTN_Compartidos_Click, but the category comes from the argument; after one
    /// successful load, later calls only switch the view.
    /// </summary>
    private async Task CargarTorrents(string Categoria)
    {
        // Cambiar vista
        SV_Torrents.Visibility = Visibility.Collapsed;
        GRD_Compartidos.Visibility = Visibility.Visible;

        if (!_compartidosCargados)
        {
            try
            {
                Debug.WriteLine("Cargando compartidos…");
                await CargarCompartidosAsync(Categoria);

                Debug.WriteLine($"Items cargados: {Archivos.Count}");
                IR_Compartidos.ItemsSource = Archivos;

                _compartidosCargados = true;

                Debug.WriteLine("Asignado ItemsSource correctamente");
            }
            catch (Exception ex)
            {
                Debug.WriteLine("ERROR cargando: " + ex);
            }
        }
    }
}
