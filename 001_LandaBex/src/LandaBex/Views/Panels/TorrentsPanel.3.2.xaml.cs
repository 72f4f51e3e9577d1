/*
 * Builds the torrent panel's whole visual tree in code rather than in markup and wires each
 * control to event handlers defined elsewhere in the partial class. InitializeLayout creates the
 * toolbar, the category list and three views that overlap in one grid cell: the torrent list, the
 * shared-items list and the detail view. It also stores a shared context menu in the page
 * resources. The two ItemsRepeaters get their cards from CardFactory, which calls
 * CreateTorrentCard or CreateCompartidoCard for each item and sets the card's DataContext to that
 * item, so per-card handlers can act on the item they were built for.
 */
using LandaBex.Models;
using LandaBex.Services;
using LandaBex.Services.HttpServices;
using LandaBex.Services.Torrent;
using LandaBex.Utils;
using Microsoft.UI;
using Microsoft.UI.Input;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using Windows.ApplicationModel;
using Windows.Foundation;
using Windows.Storage;
using Windows.System;
using Windows.UI.ApplicationSettings;
using Windows.UI.Popups;
using WinRT.Interop;

namespace LandaBex.Views.Panels;

public sealed partial class TorrentsPanel : Page, INotifyPropertyChanged
{
    /// <summary>
    /// Registered as a dependency property so bindings refresh when the paging text changes; its
    /// default of "Página 0 / 0" shows until a value is set.
    /// </summary>
    public static readonly DependencyProperty PageInfoTextProperty = DependencyProperty.Register(
        "PageInfoText", typeof(string), typeof(TorrentsPanel), new PropertyMetadata("Página 0 / 0"));

    /// <summary>
    /// These fields hold controls that InitializeLayout creates, so handlers in the rest of the
    /// class can reach them after construction. They stay null until InitializeLayout has run.
    /// </summary>
    private MenuFlyoutSubItem MI_AsignarCategoria;
    private ScrollViewer SV_Torrents;
    private Grid GRD_Compartidos;
    private ScrollViewer SV_Compartidos;
    private Grid GRD_Detalle;
    private ListView LV_Variantes;
    private ItemsRepeater IR_Compartidos;
    private ItemsRepeater IR_Torrents;
    private ListView LV_Categorias;
    private Button BTN_Recargar;
    private Button BTN_AñadirTorrent;
    private Button BTN_AñadirCategoria;
    private TextBox TB_Buscar;
    private Button BTN_Ordenar;
    private ComboBox CB_Categorias;

    /// <summary>
    /// Returns true only when the string parses as an absolute URI whose scheme is http or https. A
    /// relative path, a file or magnet URI, or text that does not parse gives false.
    /// </summary>
    internal static bool IsHttpUrl(string s)
    {
        return Uri.TryCreate(s, UriKind.Absolute, out var uri)
            && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
    }

    /// <summary>
    /// Everything built here lives only in the fields and in Content. Any handler that touches
    /// these controls therefore needs this method to have run first.
    /// </summary>
    private void InitializeLayout()
    {
        // Shared context menu for torrents
        MI_AsignarCategoria = new MenuFlyoutSubItem { Text = "Asignar categoría" };
        var compartir = new MenuFlyoutItem { Text = "Compartir" };
        compartir.Click += MI_Compartir_Click;
        var eliminarDescarga = new MenuFlyoutItem { Text = "Eliminar descarga" };
        eliminarDescarga.Click += MI_EliminarDescarga_Click;
        var eliminarDeLista = new MenuFlyoutItem { Text = "Eliminar de la lista" };
        eliminarDeLista.Click += MI_EliminarDeLista_Click;
        var torrentContextFlyout = new MenuFlyout();
        torrentContextFlyout.Items.Add(MI_AsignarCategoria);
        torrentContextFlyout.Items.Add(compartir);
        torrentContextFlyout.Items.Add(eliminarDescarga);
        torrentContextFlyout.Items.Add(eliminarDeLista);
        // The Opening handler runs each time the menu appears, before it is shown, so it can
        // prepare the items from the current state.
        torrentContextFlyout.Opening += TorrentContextFlyout_Opening;
        // Stored under the key "TorrentContextFlyout" so other code can fetch this single instance
        // by key instead of building a new menu.
        Resources["TorrentContextFlyout"] = torrentContextFlyout;

        // Torrents list
        IR_Torrents = new ItemsRepeater { ItemTemplate = new CardFactory(CreateTorrentCard) };
        SV_Torrents = new ScrollViewer { Content = IR_Torrents };
        // Both scroll viewers send ViewChanged to the same handler, so that handler receives
        // scroll events from the torrent list and from the shared list.
        SV_Torrents.ViewChanged += ScrollCompartidos_ViewChanged;

        // Shared downloads
        IR_Compartidos = new ItemsRepeater { ItemTemplate = new CardFactory(CreateCompartidoCard) };
        SV_Compartidos = new ScrollViewer { Content = IR_Compartidos };
        SV_Compartidos.ViewChanged += ScrollCompartidos_ViewChanged;
        GRD_Compartidos = new Grid();
        GRD_Compartidos.Children.Add(SV_Compartidos);

        // Detail view
        var prevPage = new Button { Content = "<" };
        prevPage.Click += BTN_PrevPage_Click;
        var nextPage = new Button { Content = ">" };
        nextPage.Click += BTN_NextPage_Click;
        var closeDetalle = new Button { Content = "X" };
        closeDetalle.Click += BTN_CloseDetalle_Click;
        LV_Variantes = new ListView();
        var añadirDetalle = new Button { Content = "Añadir" };
        añadirDetalle.Click += BTN_Añadir_Click;
        var imagenDetalle = new Image();
        // The detail image uses the same tap and hover handlers as the shared-item cards, so both
        // places act the same on click and hover.
        imagenDetalle.Tapped += Imagen_Tapped;
        imagenDetalle.PointerEntered += IMG_PointerEntered;
        imagenDetalle.PointerExited += IMG_PointerExited;

        var detallePanel = new StackPanel();
        var paginacion = new StackPanel { Orientation = Orientation.Horizontal };
        paginacion.Children.Add(prevPage);
        paginacion.Children.Add(nextPage);
        detallePanel.Children.Add(paginacion);
        detallePanel.Children.Add(closeDetalle);
        detallePanel.Children.Add(LV_Variantes);
        detallePanel.Children.Add(añadirDetalle);
        detallePanel.Children.Add(imagenDetalle);
        GRD_Detalle = new Grid();
        GRD_Detalle.Children.Add(detallePanel);

        // Categories
        LV_Categorias = new ListView();
        LV_Categorias.SelectionChanged += LV_Categorias_SelectionChanged;

        // Toolbar
        var compartidos = new Button { Content = "Compartidos" };
        compartidos.Click += BTN_Compartidos_Click;
        BTN_Recargar = new Button { Content = "Recargar" };
        BTN_Recargar.Click += BTN_Recargar_Click;
        BTN_AñadirTorrent = new Button { Content = "Añadir torrent" };
        BTN_AñadirTorrent.Click += BTN_AñadirTorrent_Click;
        BTN_AñadirCategoria = new Button { Content = "Añadir categoría" };
        BTN_AñadirCategoria.Click += BTN_AñadirCategoria_Click;
        TB_Buscar = new TextBox();
        TB_Buscar.TextChanged += TB_Buscar_TextChanged;
        BTN_Ordenar = new Button { Content = "Ordenar" };
        BTN_Ordenar.Click += BTN_Ordenar_Click;
        CB_Categorias = new ComboBox();
        CB_Categorias.SelectionChanged += CB_Categorias_SelectionChanged;

        var toolbar = new StackPanel { Orientation = Orientation.Horizontal };
        toolbar.Children.Add(compartidos);
        toolbar.Children.Add(BTN_Recargar);
        toolbar.Children.Add(BTN_AñadirTorrent);
        toolbar.Children.Add(BTN_AñadirCategoria);
        toolbar.Children.Add(TB_Buscar);
        toolbar.Children.Add(BTN_Ordenar);
        toolbar.Children.Add(CB_Categorias);

        // Row 0 uses Auto height for the toolbar and row 1 takes the rest of the height. Column 0
        // uses Auto width for the categories and column 1 takes the rest of the width.
        var root = new Grid();
        root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        root.RowDefinitions.Add(new RowDefinition());
        root.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        root.ColumnDefinitions.Add(new ColumnDefinition());
        // The toolbar spans both columns so it runs the full width above the category list and the
        // content area.
        Grid.SetColumnSpan(toolbar, 2);
        root.Children.Add(toolbar);
        Grid.SetRow(LV_Categorias, 1);
        root.Children.Add(LV_Categorias);
        // The torrent list, the shared grid and the detail grid all go in row 1, column 1. No
        // ZIndex is set, so later children draw above earlier ones: the detail view covers the
        // shared view, which covers the torrent list.
        Grid.SetRow(SV_Torrents, 1);
        Grid.SetColumn(SV_Torrents, 1);
        root.Children.Add(SV_Torrents);
        Grid.SetRow(GRD_Compartidos, 1);
        Grid.SetColumn(GRD_Compartidos, 1);
        root.Children.Add(GRD_Compartidos);
        Grid.SetRow(GRD_Detalle, 1);
        Grid.SetColumn(GRD_Detalle, 1);
        root.Children.Add(GRD_Detalle);

        Content = root;
    }

    /// <summary>
    /// Builds a fresh shared-item card, with its own one-item menu, every time the repeater asks
    /// for one. No controls are shared between cards.
    /// </summary>
    private FrameworkElement CreateCompartidoCard()
    {
        var eliminar = new MenuFlyoutItem { Text = "Eliminar" };
        eliminar.Click += MF_Eliminar_Click;
        var flyout = new MenuFlyout();
        flyout.Items.Add(eliminar);

        var imagen = new Image();
        imagen.Tapped += Imagen_Tapped;
        imagen.PointerEntered += IMG_PointerEntered;
        imagen.PointerExited += IMG_PointerExited;

        var titulo = new TextBlock();

        var añadir = new Button { Content = "Añadir" };
        añadir.Click += BTN_Añadir_Click;

        // The panel is named "ExpandedPanel" so code that receives the card can find it by that
        // name.
        var expandedPanel = new StackPanel { Name = "ExpandedPanel" };
        expandedPanel.Children.Add(new TextBlock());

        var contenido = new StackPanel();
        contenido.Children.Add(imagen);
        contenido.Children.Add(titulo);
        contenido.Children.Add(añadir);
        contenido.Children.Add(expandedPanel);

        var card = new Border { Child = contenido, ContextFlyout = flyout };
        card.Loaded += Card_Loaded;
        card.ContextRequested += Card_ContextRequested;
        return card;
    }

    /// <summary>
    /// Torrent cards get their own menu without the category submenu, yet they share the Opening
    /// handler with the resource menu. That handler therefore runs for both kinds of menu.
    /// </summary>
    private FrameworkElement CreateTorrentCard()
    {
        var compartir = new MenuFlyoutItem { Text = "Compartir" };
        compartir.Click += MI_Compartir_Click;
        var eliminarDescarga = new MenuFlyoutItem { Text = "Eliminar descarga" };
        eliminarDescarga.Click += MI_EliminarDescarga_Click;
        var eliminarDeLista = new MenuFlyoutItem { Text = "Eliminar de la lista" };
        eliminarDeLista.Click += MI_EliminarDeLista_Click;
        var flyout = new MenuFlyout();
        flyout.Items.Add(compartir);
        flyout.Items.Add(eliminarDescarga);
        flyout.Items.Add(eliminarDeLista);
        flyout.Opening += TorrentContextFlyout_Opening;

        var accion = new Button();
        accion.Click += BTN_Accion_Click;

        var contenido = new StackPanel();
        contenido.Children.Add(accion);

        var card = new Border { Child = contenido, ContextFlyout = flyout };
        card.RightTapped += Torrent_RightTapped;
        return card;
    }

    private sealed partial class CardFactory : IElementFactory
    {
        private readonly Func<FrameworkElement> _create;

        public CardFactory(Func<FrameworkElement> create)
        {
            _create = create;
        }

        public UIElement GetElement(ElementFactoryGetArgs args)
        {
            var element = _create();
            // Setting DataContext to the item being shown lets bindings and handlers inside the
            // card reach that item, because each card is built before it knows which item it will
            // display.
            element.DataContext = args.Data;
            return element;
        }

        /// <summary>
        /// Nothing is pooled here, so each GetElement call builds a brand-new card.
        /// </summary>
        public void RecycleElement(ElementFactoryRecycleArgs args)
        {
        }
    }
}
