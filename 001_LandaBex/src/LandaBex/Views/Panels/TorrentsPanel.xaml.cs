// XAML class
using LandaBex.DownloaderTorrent;
using LandaBex.Helpers;
using LandaBex.Models;
using LandaBex.Models.ExternalCatalog;
using LandaBex.Services;
using LandaBex.Services.Api;
using LandaBex.Services.ExternalCatalog;
using LandaBex.Services.Http;
using LandaBex.Services.TorrentAPI;
using WinIU3_Dalletro_Launcher.Services.Api;
using MonoTorrent;
using MonoTorrent.Client;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.UI;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.UI.Xaml.Shapes;
using Brush = Microsoft.UI.Xaml.Media.Brush;
using Button = Microsoft.UI.Xaml.Controls.Button;
using ColorHelper = Microsoft.UI.ColorHelper;
using ComboBox = Microsoft.UI.Xaml.Controls.ComboBox;
using Control = Microsoft.UI.Xaml.Controls.Control;
using HorizontalAlignment = Microsoft.UI.Xaml.HorizontalAlignment;
using ListView = Microsoft.UI.Xaml.Controls.ListView;
using Microsoft.Toolkit.Uwp.Notifications;
using Panel = Microsoft.UI.Xaml.Controls.Panel;
using RadioButtons = Microsoft.UI.Xaml.Controls.RadioButtons;
using TabView = Microsoft.UI.Xaml.Controls.TabView;
using TextBox = Microsoft.UI.Xaml.Controls.TextBox;
using TimeSpan = System.TimeSpan;

namespace LandaBex.Views.Panels;

public sealed partial class TorrentsPanel : Page, INotifyPropertyChanged
{
    /// <summary>
    /// The torrent the user has currently selected; nothing in this part reads or writes it.
    /// </summary>
    TorrentDownload _torrentSeleccionado;
    /// <summary>
    /// Community items bound to IR_Compartidos once MostrarCompartidosAsync has loaded them. An
    /// empty collection makes that method load them again.
    /// </summary>
    public ObservableCollection<CommunityDownloadItem> Archivos { get; set; }
        = new ObservableCollection<CommunityDownloadItem>();
    public ObservableCollection<ServerTorrentItem> TopTorrents { get; } = new ObservableCollection<ServerTorrentItem>();
    public ObservableCollection<ExternalGameSearchResultDto> ArchiveOrgResults { get; } = new ObservableCollection<ExternalGameSearchResultDto>();

    const int PageSize = 50;
    const int TopPageSize = 24;
    const int ArchivePageSize = 24;
    /// <summary>
    /// _torrents is the filtered view bound to IR_Torrents, while _torrentsMaster holds every
    /// loaded torrent. Both are filled together, and new entries are checked for duplicates by Id
    /// against the master list.
    /// </summary>
    readonly ObservableCollection<TorrentDownload> _torrents = new ObservableCollection<TorrentDownload>();
    readonly ObservableCollection<TorrentCategory> _categorias = new ObservableCollection<TorrentCategory>();

    readonly List<TorrentDownload> _torrentsMaster = new();
    List<CommunityDownloadItem> _allItems = new();
    int _paginaActual = 0;
    int _topPaginaActual = 0;
    int _pageVersion = 0;
    int _topPageVersion = 0;
    int totalPages = 0;
    int _topTotalPages = 0;
    int _archivePage = 1;
    /// <summary>
    /// Set to true only after a load succeeds. Together with Archivos.Count it decides whether
    /// showing the shared panel fetches data again.
    /// </summary>
    bool _compartidosCargados = false;
    List<string> _screenshots = new List<string>();
    int _currentScreenshotIndex = 0;
    bool ordenAsc = true;
    /// <summary>
    /// Torrents already grouped by game, replaced on every top load. Pages are cut from this list
    /// starting at page 0.
    /// </summary>
    List<ServerTorrentItem> _topAllItems = new();
    /// <summary>
    /// Starts as "current" and changes only when CargarTopTorrentsAsync receives a non-blank mode.
    /// The generic top button therefore reuses the last mode the user chose.
    /// </summary>
    string _topPirateBayMode = "current";
    List<string> Categorias;
    private readonly CommunityShareService _communityShareService = new CommunityShareService();
    private readonly ArchivosApiClient _archivosApi =
        new ArchivosApiClient(new System.Net.Http.HttpClient());
    private readonly TorrentsApiClient _torrentsApi =
        new TorrentsApiClient(new System.Net.Http.HttpClient());
    private readonly ArchiveOrgCatalogSource _archiveOrgSource =
        new ArchiveOrgCatalogSource(LauncherHttpClientFactory.Instance);
    /// <summary>
    /// Drives the 500 ms refresh set up in TorrentsPanel_Loaded.
    /// </summary>
    DispatcherTimer _timer;
    /// <summary>
    /// Each top or catalogue request replaces its own token source. This lets a newer request
    /// cancel an older one still in flight.
    /// </summary>
    CancellationTokenSource _topTorrentsCts;
    CancellationTokenSource _archiveSearchCts;
    bool _torrentInfoDialogOpen;
    public XamlUICommand AsignarCategoriaCommand { get; } = new XamlUICommand();

    public TorrentsPanel()
    {
        InitializeComponent();
        // Item sources are bound before anything is added, so later additions to these collections
        // appear without being assigned again.
        LV_Categorias.ItemsSource = _categorias;
        IR_Torrents.ItemsSource = _torrents;
        AsignarCategoriaCommand.ExecuteRequested += AsignarCategoria_Executed;
        Loaded += TorrentsPanel_Loaded;
        Unloaded += TorrentsPanel_Unloaded;
        LV_Categorias.SelectionChanged += LV_Categorias_SelectionChanged; ;
        AplicarFiltroCategoria("Local Torrents");
        GetCategorias().ContinueWith(t => System.Diagnostics.Debug.WriteLine(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        UpdatePageInfoText();
    }

    async void TorrentsPanel_Loaded(object sender, RoutedEventArgs e)
    {
        // Both torrent lists are emptied first because Loaded can fire again when the page
        // returns. Without this, every stored torrent would be added twice.
        _torrents.Clear();
        _torrentsMaster.Clear();
        _categorias.Clear();
        try
        {
            // If reading the stored categories fails, a message is shown and the built-in
            // categories below are still added.
            var categorias = TorrentCategoryStore.Cargar();
            foreach (var cat in categorias)
                _categorias.Add(cat);
        }
        catch (Exception ex)
        {
            System.Windows.Forms.MessageBox.Show("Error Cargarndo Torrents locales" + Environment.NewLine + ex.Message);
        }

        // Each built-in category is inserted at index 0, so the last one inserted ends up first.
        // The final order is Local Torrents, Completado, Descargando, then the stored categories.
        _categorias.Insert(0, new TorrentCategory
        {
            Name = "Descargando",
            IconColor = new SolidColorBrush(Colors.Orange),
            IconGlyph = "\uE896"     // Icono de "bajar"
        });
        _categorias.Insert(0, new TorrentCategory
        {
            Name = "Completado",
            IconColor = new SolidColorBrush(Colors.Green),
            IconGlyph = "\uE73E" // Icono de check
        });
        _categorias.Insert(0, new TorrentCategory
        {
            Name = "Local Torrents",
            IconColor = new SolidColorBrush(Colors.Yellow),
            IconGlyph = "\uE8B7"
        });
        // Each stored torrent's state is synced and awaited one by one before it is added. The
        // list therefore fills in as each sync finishes.
        var lista = TorrentLocalStore.Cargar();
        foreach (var t in lista)
        {
            await SincronizarEstadoLocalDescargadoAsync(t);
            _torrents.Add(t);
            _torrentsMaster.Add(t);
        }
        // --- Auto-refresh cada 0.5s (500ms) ---
        if (_timer == null || !_timer.IsEnabled)
        {
            // When a timer exists but is stopped, it is replaced by a new one. Its Tick handler is
            // detached first so the old instance keeps no reference to this page.
            if (_timer != null)
            {
                _timer.Tick -= Timer_Tick;
            }
            _timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(500)
            };
            _timer.Tick += Timer_Tick;
        }
        _timer.Start();


        // Loading ends with the shared-files panel visible by default.
        await MostrarCompartidosAsync();
    }

    private async void BTN_Compartidos_Click(object sender, RoutedEventArgs e)
    {
        await MostrarCompartidosAsync();
    }

    /// <summary>
    /// Collapses the other three views and shows the shared grid. Data is fetched from the category
    /// selected for shared files only on first use or when the list is empty.
    /// </summary>
    private async Task MostrarCompartidosAsync()
    {
        System.Diagnostics.Debug.WriteLine("BTN_Compartidos_Click → INICIO");
        SV_Torrents.Visibility = Visibility.Collapsed;
        GRD_TopTorrents.Visibility = Visibility.Collapsed;
        GRD_ArchiveOrg.Visibility = Visibility.Collapsed;
        GRD_Compartidos.Visibility = Visibility.Visible;

        if (!_compartidosCargados || Archivos.Count == 0)
        {
            try
            {
                System.Diagnostics.Debug.WriteLine("Cargando compartidos…");

                await CargarCompartidosAsync(ObtenerCategoriaCompartidosSeleccionada());

                System.Diagnostics.Debug.WriteLine($"Items cargados: {Archivos.Count}");

                // The item source is assigned after the load completes, and the loaded flag is set
                // only on success.
                IR_Compartidos.ItemsSource = Archivos;
                _compartidosCargados = true;


                System.Diagnostics.Debug.WriteLine("Asignado ItemsSource correctamente");
            }
            catch (Exception ex)
            {
                // Errors are written to debug output only. Because the flag stays false, the next
                // call tries again.
                System.Diagnostics.Debug.WriteLine("ERROR cargando: " + ex?.ToString());
            }
        }
    }

    /// <summary>
    /// Returns to the local torrent list by collapsing the top, shared and catalogue views.
    /// </summary>
    private void BTN_Volver_Click(object sender, RoutedEventArgs e)
    {
        GRD_TopTorrents.Visibility = Visibility.Collapsed;
        GRD_Compartidos.Visibility = Visibility.Collapsed;
        GRD_ArchiveOrg.Visibility = Visibility.Collapsed;
        SV_Torrents.Visibility = Visibility.Visible;
    }

    private void BTN_CloseDetalle_Click(object sender, RoutedEventArgs e)
    {
        GRD_Detalle.Visibility = Visibility.Collapsed;
        // Restaurar columnas a sus tamaños normales
        GRD_Compartidos.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);  // detalle vuelve a 1*
        // With 2* and 1* the list gets two thirds of the width and the detail one third.
        GRD_Compartidos.ColumnDefinitions[0].Width = new GridLength(2, GridUnitType.Star);  // lista vuelve a 2*
    }

    private async void BTN_TopTorrents_Click(object sender, RoutedEventArgs e)
    {
        await CargarTopTorrentsAsync();
    }

    private async void BTN_TopActual_Click(object sender, RoutedEventArgs e)
    {
        await CargarTopTorrentsAsync("current");
    }

    private async void BTN_TopSemanal_Click(object sender, RoutedEventArgs e)
    {
        await CargarTopTorrentsAsync("weekly");
    }

    private async void BTN_TopDescargar_Click(object sender, RoutedEventArgs e)
    {
        var item = (sender as FrameworkElement)?.Tag as ServerTorrentItem;
        if (item == null) return;

        // Items with variants open a chooser instead of acting directly.
        if (item.HasVariants)
        {
            await MostrarOpcionesPirateBayAsync(item);
            return;
        }

        await DescargarTopPirateBayAsync(item);
    }

    /// <summary>
    /// The IsProcessing check ignores repeat clicks while a download is being prepared. A null
    /// torrent ends the method early, and the finally block still clears the processing state.
    /// </summary>
    private async Task DescargarTopPirateBayAsync(ServerTorrentItem item)
    {
        if (item.IsProcessing)
            return;

        try
        {
            SetTopProcessing(item, true, "Preparando descarga...");
            var torrent = await CrearTorrentLocalDesdeTopAsync(item, compartir: false);
            if (torrent == null)
                return;

            // The torrent is added to both lists only when its Id is not already in the master
            // list, so downloading the same item again does not duplicate it.
            if (!_torrentsMaster.Any(x => x.Id == torrent.Id))
            {
                _torrents.Add(torrent);
                _torrentsMaster.Add(torrent);
            }

            SetTopDownloading(item, true);
            TorrentService.RegistrarTorrent(torrent);
            // Processing is cleared before the background start and share are launched, so the
            // card is usable again while those run without being awaited.
            SetTopProcessing(item, false);

            _ = IniciarTopTorrentEnSegundoPlanoAsync(torrent);
            _ = CompartirTopGeneradoEnSegundoPlanoAsync(torrent);
        }
        finally
        {
            SetTopProcessing(item, false);
        }
    }

    private async void BTN_TopCompartir_Click(object sender, RoutedEventArgs e)
    {
        var item = (sender as FrameworkElement)?.Tag as ServerTorrentItem;
        if (item == null) return;

        if (item.HasVariants)
        {
            await MostrarOpcionesPirateBayAsync(item);
            return;
        }

        await CompartirTopPirateBayAsync(item);
    }

    /// <summary>
    /// Uses the same processing guard as the download path, with status text updated at each stage.
    /// The success message appears only when Compartir returns true.
    /// </summary>
    private async Task CompartirTopPirateBayAsync(ServerTorrentItem item)
    {
        if (item.IsProcessing)
            return;

        try
        {
            SetTopProcessing(item, true, "Generando .torrent...");
            var torrent = await CrearTorrentLocalDesdeTopAsync(item, compartir: true);
            if (torrent == null)
                return;

            SetTopProcessing(item, true, "Compartiendo...");
            var ok = await Compartir(torrent);

            if (ok)
                await MostrarOk("Torrent compartido correctamente con la comunidad.");
        }
        finally
        {
            SetTopProcessing(item, false);
        }
    }

    /// <summary>
    /// Builds one chooser row as a two-column grid. The left text stack stretches, and the right
    /// column sizes to its content with a 106 minimum width.
    /// </summary>
    static Grid CrearVistaOpcionPirateBay(ServerTorrentItem item)
    {
        var root = new Grid
        {
            ColumnSpacing = 12,
            Padding = new Thickness(4, 8, 4, 8)
        };
        root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        root.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

        var texto = new StackPanel { Spacing = 4 };
        texto.Children.Add(new TextBlock
        {
            Text = item.FullVariantTitle,
            Foreground = new SolidColorBrush(Colors.White),
            FontWeight = FontWeights.SemiBold,
            TextWrapping = TextWrapping.Wrap,
            MaxLines = 2
        });
        texto.Children.Add(new TextBlock
        {
            Text = item.DetailLine,
            Foreground = new SolidColorBrush(ColorHelper.FromArgb(255, 190, 190, 190)),
            FontSize = 12
        });
        // A blank TrustReasons falls back to a fixed sentence. The line is tinted one colour when
        // IsPossibleFake is true and another when it is false.
        texto.Children.Add(new TextBlock
        {
            Text = string.IsNullOrWhiteSpace(item.TrustReasons) ? "Sin motivos de confianza especificos." : item.TrustReasons,
            Foreground = item.IsPossibleFake
                ? new SolidColorBrush(ColorHelper.FromArgb(255, 255, 150, 120))
                : new SolidColorBrush(ColorHelper.FromArgb(255, 145, 220, 180)),
            FontSize = 12,
            TextWrapping = TextWrapping.Wrap,
            MaxLines = 2
        });

        root.Children.Add(texto);

        var derecha = new StackPanel { MinWidth = 106, Spacing = 4, HorizontalAlignment = HorizontalAlignment.Right };
        Grid.SetColumn(derecha, 1);
        derecha.Children.Add(new TextBlock
        {
            Text = item.SeenText,
            Foreground = new SolidColorBrush(ColorHelper.FromArgb(255, 190, 190, 190)),
            FontSize = 12,
            HorizontalAlignment = HorizontalAlignment.Right
        });
        // A downloading item shows "Descargando" in place of its trust text.
        derecha.Children.Add(new TextBlock
        {
            Text = item.IsDownloading ? "Descargando" : item.TrustText,
            Foreground = item.IsDownloading
                ? new SolidColorBrush(ColorHelper.FromArgb(255, 39, 174, 96))
                : new SolidColorBrush(ColorHelper.FromArgb(255, 159, 232, 255)),
            FontWeight = FontWeights.SemiBold,
            HorizontalAlignment = HorizontalAlignment.Right
        });

        root.Children.Add(derecha);
        return root;
    }

    private async void TopTorrentCard_Loaded(object sender, RoutedEventArgs e)
    {
        if (sender is not FrameworkElement fe)
            return;

        // Tag is checked first, then DataContext. Cards whose item already has a cover are
        // skipped, so a card that loads again does not fetch the cover twice.
        var item = fe.Tag as ServerTorrentItem ?? fe.DataContext as ServerTorrentItem;
        if (item == null || item.CoverImage != null)
            return;

        await CargarPortadaTopAsync(item);
    }

    /// <summary>
    /// Shows the top panel and applies the mode before the request starts. Passing no mode keeps
    /// the previous one.
    /// </summary>
    private async Task CargarTopTorrentsAsync(string mode = null)
    {
        MostrarPanelTop();
        if (!string.IsNullOrWhiteSpace(mode))
            _topPirateBayMode = mode;
        ActualizarModoTopPirateBay();
        // The previous request is cancelled before its source is disposed and replaced, so a
        // slower old response cannot overwrite the new one.
        _topTorrentsCts?.Cancel();
        _topTorrentsCts?.Dispose();
        _topTorrentsCts = new CancellationTokenSource();
        var ct = _topTorrentsCts.Token;

        // Requests 100 entries, matching the "Top 100" titles.
        var items = await _torrentsApi.GetPirateBayTopAsync(100, _topPirateBayMode, ct);
        // If another call cancelled this token while the request was awaited, the result is
        // dropped and not drawn.
        if (ct.IsCancellationRequested)
            return;

        await PintarTopTorrentsAsync(items, ct);
    }

    private void ActualizarModoTopPirateBay()
    {
        // Only "weekly", compared case-insensitively, counts as weekly. Any other mode, including
        // "current", shows the last-import title and highlights the current button.
        var weekly = string.Equals(_topPirateBayMode, "weekly", StringComparison.OrdinalIgnoreCase);

        // Each named element is null-checked before it is updated.
        if (TB_TopPirateBayTitle != null)
            TB_TopPirateBayTitle.Text = weekly ? "Top 100 PirateBay - Semanal" : "Top 100 PirateBay - Ultimo import";

        if (BTN_TopActual != null)
            BTN_TopActual.Background = new SolidColorBrush(weekly
                ? ColorHelper.FromArgb(255, 48, 48, 48)
                : ColorHelper.FromArgb(255, 42, 111, 151));

        if (BTN_TopSemanal != null)
            BTN_TopSemanal.Background = new SolidColorBrush(weekly
                ? ColorHelper.FromArgb(255, 42, 111, 151)
                : ColorHelper.FromArgb(255, 48, 48, 48));
    }

    private async Task PintarTopTorrentsAsync(List<ServerTorrentItem> items, CancellationToken ct)
    {
        // A null result is treated as an empty list. Items are grouped by game, the page resets to
        // 0, and the first page is loaded with the same cancellation token.
        _topAllItems = AgruparPirateBayPorJuego(items ?? new List<ServerTorrentItem>());
        _topPaginaActual = 0;
        await CargarPaginaTopActualAsync(ct);
    }
}
