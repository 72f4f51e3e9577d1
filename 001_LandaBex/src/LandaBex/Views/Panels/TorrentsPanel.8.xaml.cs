/*
 * Code-behind for a WinUI page with two views: a local torrent list and a paged grid of
 * community-shared items. Local torrents load from TorrentLocalStore into a master list, which is
 * filtered by category into the bound collection. A 500 ms DispatcherTimer copies live state from
 * TorrentService onto every master item. Community items come from the archives API in one call,
 * are sorted newest first and shown 50 per page. A version counter discards a page whose image
 * preload finished after a newer page was requested.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using LandaBex.Common;
using LandaBex.Helpers;
using LandaBex.Models;
using LandaBex.Services;
using LandaBex.Services.TorrentAPI;
using LandaBex.Services.TorrentAPI.api;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.Windows.AppNotifications;
using Microsoft.Windows.AppNotifications.Builder;
using MonoTorrent.Client;
using MonoTorrent.Connections;
using MonoTorrent.Connections.Peer;
using MonoTorrent.Connections.Peer.Encryption;
using MonoTorrent.Trackers;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.AccessCache;
using Windows.Storage.Pickers;
using WinIU3_Dalletro_Launcher.Services.Api;
using WinRT.Interop;

namespace LandaBex.Views.Panels;

public sealed partial class TorrentsPanel : Page , System.ComponentModel.INotifyPropertyChanged
{
    /// <summary>
    /// Filtered view bound to IR_Torrents; it always holds a subset of the same instances kept in
    /// _torrentsMaster, so an edit made through either list shows in both.
    /// </summary>
    private readonly ObservableCollection<TorrentDownload> _torrents = new();
    /// <summary>
    /// Bound to LV_Categorias; holds the three built-in entries followed by the stored categories.
    /// </summary>
    private readonly ObservableCollection<TorrentCategory> _categorias = new();
    /// <summary>
    /// Items of the community page currently on screen; it is refilled in full on each page change.
    /// </summary>
    public ObservableCollection<CommunityDownloadItem> Archivos { get; set; }
    = new ObservableCollection<CommunityDownloadItem>();


    /// <summary>
    /// Every local torrent, whatever the filter; the timer and the filter both read from here.
    /// </summary>
    private readonly List<TorrentDownload> _torrentsMaster = new();
    /// <summary>
    /// Set on right-tap before the context flyout opens; the flyout and the category command both
    /// act on it.
    /// </summary>
    private TorrentDownload? _torrentSeleccionado;
    /// <summary>
    /// The whole community list for the current category, newest first; pages are cut from it.
    /// </summary>
    private List<CommunityDownloadItem> _allItems = new();
    /// <summary>
    /// Zero-based page index; page 2 covers items 100 to 149 of _allItems.
    /// </summary>
    private int _paginaActual = 0;
    /// <summary>
    /// Incremented on every page load; a load whose number is no longer current drops its result.
    /// </summary>
    private int _pageVersion = 0;
    private const int PageSize = 50;
    private int totalPages=0;
    /// <summary>
    /// Once true, opening the community view reuses Archivos and makes no further API call.
    /// </summary>
    private bool _compartidosCargados = false;

    List<string> _screenshots = new();
    int _currentScreenshotIndex = 0;

    /// <summary>
    /// One API client reused by the community list calls, so they share a single HttpClient.
    /// </summary>
    private readonly CommunityShareService _communityShareService = new();
    private readonly ArchivosApiClient _archivosApi = new(new HttpClient());
    List<string> Categorias;
    public XamlUICommand AsignarCategoriaCommand { get; } = new XamlUICommand();
    bool ordenAsc = true;
    DispatcherTimer? _timer;

    /// <summary>
    /// The category filter here runs before any torrent is loaded, so it only clears the empty
    /// list; the real data arrives in TorrentsPanel_Loaded.
    /// </summary>
    public TorrentsPanel()
    {
        InitializeComponent();

        LV_Categorias.ItemsSource = _categorias;
        IR_Torrents.ItemsSource = _torrents;
        AsignarCategoriaCommand.ExecuteRequested += AsignarCategoria_Executed;
        this.Loaded += TorrentsPanel_Loaded;
        this.Unloaded += TorrentsPanel_Unloaded;
        LV_Categorias.SelectionChanged += LV_Categorias_SelectionChanged;
        AplicarFiltroCategoria("Local Torrents");
        GetCategorias();
        // Starts the community load without awaiting it; this switches the page to the community
        // grid from the start.
        _ =CargarTorrents("Juegos PC");
        
        UpdatePageInfoText();


    }


    /// <summary>
    /// Runs on every Loaded: it clears both torrent lists and reloads them from the store, so the
    /// lists match the stored data each time the page is shown.
    /// </summary>
    private async void TorrentsPanel_Loaded(object sender, RoutedEventArgs e)
    {
        _torrents.Clear();
        _torrentsMaster.Clear();
        _categorias.Clear();

        // ⭐ Cargar categorías antes que los torrents
        try
        {
            // Stored categories go in first, so the built-in entries inserted below end up ahead
            // of them.
            var categorias = TorrentCategoryStore.Cargar();
            foreach (var cat in categorias)
                _categorias.Add(cat);
        }
        catch (Exception ex)
        {
            // A failure here only affects the stored categories; the built-in entries and the
            // torrents still load.
            System.Windows.Forms.MessageBox.Show("Error Cargarndo Torrents locales" + Environment.NewLine + ex.Message);
        }
        // Each Insert(0) pushes earlier ones down, so the final order is "Local Torrents",
        // "Completado", "Descargando", then the stored categories.
        _categorias.Insert(0, new TorrentCategory
        {
            Name = "Descargando",
            IconColor = new SolidColorBrush(Microsoft.UI.Colors.Orange),
            IconGlyph = "\uE896" // flecha abajo
        });
        _categorias.Insert(0, new TorrentCategory
        {
            Name = "Completado",
            IconColor = new SolidColorBrush(Microsoft.UI.Colors.Green),
            IconGlyph = "\uE73E" // check
        });
        _categorias.Insert(0, new TorrentCategory
        {
            Name = "Local Torrents",
            IconColor = new SolidColorBrush(Microsoft.UI.Colors.Yellow),
            IconGlyph = "\uE8B7" // icono de torrent
        });




        // ⭐ Cargar TODOS los torrents (no filtrar por Category aquí)
        var lista = TorrentLocalStore.Cargar();
        // The same instance goes into both lists, so live updates on the master item reach the
        // visible row.
        foreach (var t in lista)
        {

            _torrents.Add(t);
            _torrentsMaster.Add(t);
        }
        // A new timer is created only when none is running; a stopped one is unhooked first so
        // Timer_Tick is never attached twice.
        if (_timer == null || !_timer.IsEnabled)
        {
            // Crear
            if (_timer != null)
            {
                _timer.Tick -= Timer_Tick;
            }
            _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
            _timer.Tick += Timer_Tick;
        }


        _timer.Start();

    }
    /// <summary>
    /// Shows the community grid; the category in CB_Categorias is used only on the first successful
    /// load, later clicks just switch the view.
    /// </summary>
    private async void BTN_Compartidos_Click(object sender, RoutedEventArgs e)
    {
        Debug.WriteLine("BTN_Compartidos_Click → INICIO");

        // Cambiar vista
        SV_Torrents.Visibility = Visibility.Collapsed;
        GRD_Compartidos.Visibility = Visibility.Visible;

        if (!_compartidosCargados)
        {
            try
            {
                Debug.WriteLine("Cargando compartidos…");
                // If this throws, the flag stays false and the next click retries the load.
                await CargarCompartidosAsync(CB_Categorias.Text);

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


    /// <summary>
    /// Switches back to the local torrent view without touching either list.
    /// </summary>
    private void BTN_Volver_Click(object sender, RoutedEventArgs e)
    {
        GRD_Compartidos.Visibility = Visibility.Collapsed;
        SV_Torrents.Visibility = Visibility.Visible;

    }
    /// <summary>
    /// Collapsing column 1 to zero pixels and making column 0 one star gives the community grid the
    /// full width.
    /// </summary>
    private void BTN_CloseDetalle_Click(object sender, RoutedEventArgs e)
    {
        GRD_Detalle.Visibility = Visibility.Collapsed;

        // Ocultar detalle → comunidad a 100%
        GRD_Compartidos.ColumnDefinitions[1].Width = new GridLength(0, GridUnitType.Pixel);
        GRD_Compartidos.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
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
    /// Lets the user pick a .torrent file, copies it into the app's torrent folder and registers it
    /// with TorrentService.
    /// </summary>
    private async void BTN_AñadirTorrent_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // 1️⃣ Obtener HWND de la ventana principal
            var window = MainWindow.Current;
            IntPtr hwnd = WindowNative.GetWindowHandle(window);


            var openPicker = new FileOpenPicker();
            InitializeWithWindow.Initialize(openPicker, hwnd);
            openPicker.ViewMode = PickerViewMode.List;
            openPicker.CommitButtonText = "Seleccionar archivo torrent";
            openPicker.FileTypeFilter.Add(".torrent");

            var selectedFile = await openPicker.PickSingleFileAsync();
            if (selectedFile == null)
                return;
            // Copiar a local state

            string destino = TorrentPaths.GetTorrentFile(selectedFile.DisplayName);
            // overwrite: true means a second file with the same display name replaces the earlier
            // copy.
            System.IO.File.Copy(selectedFile.Path,destino ,overwrite: true);

            var torrent = await TorrentService.AgregarTorrentAsync(
   destino,
    "downloads/torrents/" + selectedFile.DisplayName,
   selectedFile.DisplayName,
  _torrents
     );
            // ⭐ Añadir siempre a la lista master
            _torrentsMaster.Add(torrent);

            // ⭐ Añadir solo si la categoría actual lo permite
            string categoriaActual = (LV_Categorias.SelectedItem as TorrentCategory)?.Name;

            // The new item becomes visible at once only under "Local Torrents" or with nothing
            // selected; under any other category it stays in the master list until the filter is
            // applied again.
            if (string.IsNullOrWhiteSpace(categoriaActual) || categoriaActual == "Local Torrents")
            {
                _torrents.Add(torrent);
            }
        }
        catch (Exception ex)
        {
            // Any failure from picking, copying or registering ends here with the exception
            // message shown in a dialog.
            var dialog = new ContentDialog
            {
                Title = "Error al guardar torrent",
                Content = $"{ex.Message}",
                CloseButtonText = "Aceptar",
                XamlRoot = this.XamlRoot
            };
            await dialog.ShowAsync();
        }
    }

    /// <summary>
    /// Uploads a local torrent to the community server as a base64 payload, with its image when one
    /// exists on disk.
    /// </summary>
    private async Task Compartir(TorrentDownload item)
    {
        try
        {
            // The file is looked up by the item's Id, not by its title.
            string torrentPath = TorrentPaths.GetTorrentFile(item.Id);

            if (!File.Exists(torrentPath))
            {
                await MostrarError("❌ No se encontró el archivo .torrent.");
                return;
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
            // A null result is the only failure the API reports here; on success nothing is shown.
            if (result is null)
            {
                await MostrarError("❌ Error al compartir el torrent en la API.");
                return;
            }
        }
        catch (Exception ex)
        {
            await MostrarError("❌ Error al compartir torrent: " + ex.Message);
        }
    }

    /// <summary>
    /// The row's action button, which starts or pauses a torrent depending on its state.
    /// </summary>
    private async void BTN_Accion_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not FrameworkElement fe ||
            fe.DataContext is not TorrentDownload item)
            return;

        // Checks item.Path, the torrent file path also handed to IniciarAsync below.
        if (!File.Exists(item.Path))
        {
            await MostrarError("❌ El archivo .torrent no existe.");
            return;
        }


        if (item.State == TorrentState.Stopped)
        {
            TorrentService.Reanudar(item);
        }
        else
        {
            TorrentService.Anadir(item);
        }

        // State is read again after the calls above, so this branch follows whatever state the
        // item holds at this point.
        if (item.State == TorrentState.Paused || item.State == TorrentState.Stopped )
        {
              await TorrentService.IniciarAsync(item.Path, item.DownloadPath);
            return;
        }
            // Ya está corriendo → pausar
        TorrentService.Pausar(item);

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




    private async void MI_Compartir_Click(object sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement fe &&
                fe.DataContext is TorrentDownload item)
        {
            Debug.WriteLine($"Compartiendo:{item.Title}:{item.ImageUrl}");            

            await Compartir(item);

        }
    }

    /// <summary>
    /// Removes a torrent from the lists and the store and stops it, leaving its downloaded files on
    /// disk.
    /// </summary>
    private async void MI_EliminarDeLista_Click(object sender, RoutedEventArgs e)
    {

        if (sender is MenuFlyoutItem fi &&
             fi.DataContext is TorrentDownload item)
        {

            // The lookup runs on the visible list; if no visible entry has this Id, neither list
            // is changed, but the torrent is still stopped and removed from the store.
            var primero = _torrents.Where(x => x.Id == item.Id).FirstOrDefault(); ;
            if (primero != null)
            {
                _torrents.Remove(primero);
                _torrentsMaster.Remove(primero);
            }
           
            TorrentService.Detener(item);
            TorrentLocalStore.Eliminar(item);
        }

    }
    /// <summary>
    /// Stops a torrent, deletes its downloaded folder and its .torrent file, then removes it from
    /// both lists and the store.
    /// </summary>
    private async void MI_EliminarDescarga_Click(object sender, RoutedEventArgs e)
    {
        if (sender is MenuFlyoutItem fi &&
             fi.DataContext is TorrentDownload item)
        {
            TorrentService.Detener(item);

            // Ruta del archivo .torrent
            string torrentPath = TorrentPaths.GetTorrentFile(item.Id);

            // Leer el .torrent **antes** de borrarlo
            string? rutaFinal = TorrentResources.ObtenerRutaFinal(torrentPath);

            // SI el archivo no existe → error
            if (!File.Exists(torrentPath))
            {
                await MostrarError("❌ No se encontró el archivo .torrent.");
                return;
            }

            // 1. Detener la descarga
            await Task.Run(() => TorrentService.Detener(item));

            // 2. Eliminar carpeta descargada
            if (!string.IsNullOrWhiteSpace(rutaFinal))
            {
                // The folder is removed only when a final path was read from the .torrent;
                // TorrentService.nombreCarpetaPrincipal is passed along with it.
                TorrentResources.EliminarCarpetaPeligrosa(rutaFinal,TorrentService.nombreCarpetaPrincipal);
               
            }
            // Finalmente borrar el archivo .torrent
            await Task.Run(() => File.Delete(torrentPath));
            // As in MI_EliminarDeLista, the row is found through the visible list, and the same
            // instance is then removed from the master list.
            var primero = _torrents.Where(x => x.Id == item.Id).FirstOrDefault(); ;
            if (primero != null)
            {
                _torrents.Remove(primero);
                _torrentsMaster.Remove(primero);
            }
            TorrentLocalStore.Eliminar(item);
        }
    }

    /// <summary>
    /// Asks for a name, saves the new category and adds it to the list with the yellow icon.
    /// </summary>
    private async void BTN_AñadirCategoria_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            var dialog = new ContentDialog
            {
                Title = "Nueva categoría",
                PrimaryButtonText = "Crear",
                CloseButtonText = "Cancelar",
                XamlRoot = this.XamlRoot
            };

            var input = new TextBox { PlaceholderText = "Nombre de la categoría" };
            dialog.Content = input;

            var result = await dialog.ShowAsync();

            // Cancel or a blank name changes nothing.
            if (result == ContentDialogResult.Primary &&
                !string.IsNullOrWhiteSpace(input.Text))
            {
                TorrentLocalStore.NuevaCategoriaTorrent(input.Text);

                // Añadir directamente al ListView
                var nuevo = new TorrentCategory
                {
                    Name = input.Text,
                    IconGlyph = "\uE8B7",
                    IconColor = new SolidColorBrush(Microsoft.UI.Colors.Yellow)
                };

                _categorias.Add(nuevo);
                // Selecting the new entry raises SelectionChanged, so the list is filtered to it,
                // which is empty because no torrent has that category yet.
                LV_Categorias.SelectedItem = nuevo;
            }
        }
        catch (Exception ex)
        {
            await MostrarError("Error al añadir categoría\n" + ex.Message);
        }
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

    private async Task CargarCompartidosAsync(string categoria)
    {
        // One call fetches the whole category; paging below is done locally.
        var items = await _archivosApi.ListarPorCategoriaAsync(categoria);

        // A null reply becomes an empty list, so the page shows no items instead of failing.
        _allItems = (items ?? new())
            .OrderByDescending(x => x.CreadoEn)
            .ToList();

        // A new category always starts again at the first page.
        _paginaActual = 0;
        Archivos.Clear();

        await CargarPaginaActualAsync();

        UpdatePageInfoText();
    }
    /// <summary>
    /// Builds the current page, waits for its image preloads, then swaps it into Archivos in one
    /// go.
    /// </summary>
    private async Task CargarPaginaActualAsync()
    {
        // Interlocked gives each call its own number; when a later call starts during the await,
        // _pageVersion moves past myVersion and this call returns without touching Archivos.
        int myVersion = Interlocked.Increment(ref _pageVersion);

        // Skip then Take; with 120 items, page index 2 gives items 100 to 119, and past the end it
        // gives an empty list.
        var pageItems = _allItems
            .Skip(_paginaActual * PageSize)
            .Take(PageSize)
            .ToList();

        // ⭐ 1) CARGAR TODAS LAS IMÁGENES ANTES DE MOSTRAR NADA
        await CargarImagenesAntesDeMostrarAsync(pageItems, myVersion);

        // Si el usuario cambió de página mientras cargaba → cancelar
        if (myVersion != _pageVersion)
            return;

        // ⭐ 2) AHORA SÍ → mostrar la página YA COMPLETA
        Archivos.Clear();
        foreach (var item in pageItems)
            Archivos.Add(item);

        UpdatePageInfoText();
    }
    /// <summary>
    /// Goes through every item of the page with at most six at a time, building a BitmapImage for
    /// each non-blank image URL.
    /// </summary>
    private async Task CargarImagenesAntesDeMostrarAsync(List<CommunityDownloadItem> items, int version)
    {
        // Six slots, so a 50-item page is handled in rounds of at most six items at once.
        using var sem = new SemaphoreSlim(6);

        var tareas = items.Select(async item =>
        {
            await sem.WaitAsync();

            try
            {
                string imgUrl = item.ImageUrl;

                if (!string.IsNullOrWhiteSpace(imgUrl))
                {
                    BitmapImage bmp;

                    // An absolute URL is used as is; anything else is turned into a server URL by
                    // RemoteServerConfig.BuildUrl.
                    if (Uri.TryCreate(imgUrl, UriKind.Absolute, out var uri))
                    {
                        bmp = new BitmapImage();
                        // IgnoreImageCache asks the image to be fetched fresh instead of reused
                        // from the image cache.
                        bmp.CreateOptions = Microsoft.UI.Xaml.Media.Imaging.BitmapCreateOptions.IgnoreImageCache;
                        bmp.UriSource = uri;
                    }
                    else
                    {
                        // Ruta relativa → URL del servidor
                        imgUrl = RemoteServerConfig.BuildUrl(imgUrl);
                        bmp = new BitmapImage();
                        bmp.CreateOptions = Microsoft.UI.Xaml.Media.Imaging.BitmapCreateOptions.IgnoreImageCache;

                        bmp.UriSource = new Uri(imgUrl, UriKind.Absolute);
                    }
                }
            }
            catch
            {
                // no queremos que crashee por una imagen mala
            }
            finally
            {
                // Released in finally so a bad item cannot hold a slot and stall the rest of the
                // page.
                sem.Release();
            }
        });

        // Completes only after every item has been handled, since errors inside each item are
        // swallowed.
        await Task.WhenAll(tareas);
    }


}
