/*
 * Connects a WinUI torrent page to its markup and holds shared state for its top-torrent list. As
 * the framework loads the markup, Connect receives each element that has a name or an event: named
 * ones go into fields, and the others get their Click, Tapped, scroll or menu handlers.
 * GetBindingConnector creates compiled x:Bind objects. One is for the page itself and the rest are
 * for item templates, each bound to its own item's DataContext. Three dependency properties carry
 * the page and status captions, static collections share data across every instance of the page,
 * and IsHttpUrl checks whether a string is an http or https address.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.Json;
using HtmlAgilityPack;
using LandaBex.Helpers;
using Microsoft.UI;
using Microsoft.UI.Text;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using WinRT;
using WinRT.Interop;

namespace LandaBex.Views.Panels;

public sealed partial class TorrentsPanel : Page, INotifyPropertyChanged, global::Microsoft.UI.Xaml.Markup.IComponentConnector
{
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

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler", "3.0.0.2509")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    private static partial class XamlBindingSetters
    {
        /// <summary>
        /// Writes a bound string into TextBlock.Text. A null value is replaced by the binding's
        /// TargetNullValue when one is declared. For example, a null title with a fallback of "—"
        /// shows "—", and a non-null value is written unchanged.
        /// </summary>
        public static void Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(global::Microsoft.UI.Xaml.Controls.TextBlock obj, global::System.String value, global::System.String targetNullValue)
        {
            if (value == null && targetNullValue != null)
            {
                value = targetNullValue;
            }
            // The final coalesce covers the case where both value and targetNullValue are null.
            // The TextBlock then gets an empty string instead of a null.
            obj.Text = value ?? global::System.String.Empty;
        }
        /// <summary>
        /// Sets an ItemsRepeater's ItemsSource. The fallback string is converted through
        /// XamlBindingHelper.ConvertValue, because ItemsSource takes an object rather than text.
        /// With no fallback, a null value passes straight through and clears the repeater.
        /// </summary>
        public static void Set_Microsoft_UI_Xaml_Controls_ItemsRepeater_ItemsSource(global::Microsoft.UI.Xaml.Controls.ItemsRepeater obj, global::System.Object value, global::System.String targetNullValue)
        {
            if (value == null && targetNullValue != null)
            {
                value = global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.ConvertValue(typeof(global::System.Object), targetNullValue);
            }
            obj.ItemsSource = value;
        }
        /// <summary>
        /// Same null handling for FrameworkElement.Tag. A null value with no fallback leaves Tag
        /// null, so handlers that read Tag from a sender have to allow for that.
        /// </summary>
        public static void Set_Microsoft_UI_Xaml_FrameworkElement_Tag(global::Microsoft.UI.Xaml.FrameworkElement obj, global::System.Object value, global::System.String targetNullValue)
        {
            if (value == null && targetNullValue != null)
            {
                value = global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.ConvertValue(typeof(global::System.Object), targetNullValue);
            }
            obj.Tag = value;
        }
        /// <summary>
        /// Same null handling for ContentControl.Content. The converted fallback becomes the
        /// displayed content, and a plain null empties the control.
        /// </summary>
        public static void Set_Microsoft_UI_Xaml_Controls_ContentControl_Content(global::Microsoft.UI.Xaml.Controls.ContentControl obj, global::System.Object value, global::System.String targetNullValue)
        {
            if (value == null && targetNullValue != null)
            {
                value = global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.ConvertValue(typeof(global::System.Object), targetNullValue);
            }
            obj.Content = value;
        }
        /// <summary>
        /// Background needs a Brush, so the fallback string is converted to the Brush type and then
        /// cast. The cast holds only when the conversion really produces a Brush. A null value with
        /// no fallback removes the background.
        /// </summary>
        public static void Set_Microsoft_UI_Xaml_Controls_Control_Background(global::Microsoft.UI.Xaml.Controls.Control obj, global::Microsoft.UI.Xaml.Media.Brush value, global::System.String targetNullValue)
        {
            if (value == null && targetNullValue != null)
            {
                value = (global::Microsoft.UI.Xaml.Media.Brush)global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.ConvertValue(typeof(global::Microsoft.UI.Xaml.Media.Brush), targetNullValue);
            }
            obj.Background = value;
        }
        /// <summary>
        /// IsEnabled is a non-nullable bool, so there is no TargetNullValue step. The value is
        /// always written as given.
        /// </summary>
        public static void Set_Microsoft_UI_Xaml_Controls_Control_IsEnabled(global::Microsoft.UI.Xaml.Controls.Control obj, global::System.Boolean value)
        {
            obj.IsEnabled = value;
        }
    }

    /// <summary>
    /// Called by the framework once for each element that has a connection id. target is the live
    /// element, cast with As&lt;T&gt; from the WinRT namespace, which does a projected interface
    /// cast rather than a plain C# cast. Several ids share one handler: 2 and 80 both open
    /// TorrentContextFlyout_Opening, 4 and 81 both share, 19 and 27 both add, and 75 and 100 both
    /// go to top torrents. Those handlers therefore serve more than one element and have to work
    /// out their item from sender or its data.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler", "3.0.0.2509")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void Connect(int connectionId, object target)
    {
        // Ids with no case here, such as 1, 14 or 18, fall through and do nothing apart from
        // setting _contentLoaded.
        switch (connectionId)
        {
            case 2:
                {
                    // The flyout is only given an Opening handler and is never stored in a field.
                    // The handler can only reach it through the sender argument.
                    global::Microsoft.UI.Xaml.Controls.MenuFlyout element2 = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyout>();
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.FlyoutBase)element2).Opening += new global::System.EventHandler<object>(TorrentContextFlyout_Opening);
                }
                break;
            case 3:
                // Only stored, with no event. Keeping the category submenu in a field lets other
                // members change its items by name.
                MI_AsignarCategoria = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutSubItem>();
                break;
            case 4:
                {
                    global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem element4 = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    element4.Click += new global::Microsoft.UI.Xaml.RoutedEventHandler(MI_Compartir_Click);
                }
                break;
            case 5:
                {
                    global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem element5 = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    element5.Click += new global::Microsoft.UI.Xaml.RoutedEventHandler(MI_EliminarDescarga_Click);
                }
                break;
            case 6:
                {
                    global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem element6 = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    element6.Click += new global::Microsoft.UI.Xaml.RoutedEventHandler(MI_EliminarDeLista_Click);
                }
                break;
            case 7:
                // SV_Torrents is wired to ScrollCompartidos_ViewChanged, the same handler as
                // SV_Compartidos at id 11. One handler reacts to scrolling in both viewers and can
                // tell them apart only by sender.
                SV_Torrents = target.As<global::Microsoft.UI.Xaml.Controls.ScrollViewer>();
                SV_Torrents.ViewChanged += new global::System.EventHandler<global::Microsoft.UI.Xaml.Controls.ScrollViewerViewChangedEventArgs>(ScrollCompartidos_ViewChanged);
                break;
            case 8:
                // The four Grid containers from here to GRD_Detalle are only stored, with no
                // events. Code that switches between the top, Archive.org, shared and detail views
                // does so through these fields.
                GRD_TopTorrents = target.As<global::Microsoft.UI.Xaml.Controls.Grid>();
                break;
            case 9:
                GRD_ArchiveOrg = target.As<global::Microsoft.UI.Xaml.Controls.Grid>();
                break;
            case 10:
                GRD_Compartidos = target.As<global::Microsoft.UI.Xaml.Controls.Grid>();
                break;
            case 11:
                SV_Compartidos = target.As<global::Microsoft.UI.Xaml.Controls.ScrollViewer>();
                SV_Compartidos.ViewChanged += new global::System.EventHandler<global::Microsoft.UI.Xaml.Controls.ScrollViewerViewChangedEventArgs>(ScrollCompartidos_ViewChanged);
                break;
            case 12:
                GRD_Detalle = target.As<global::Microsoft.UI.Xaml.Controls.Grid>();
                break;
            case 13:
                {
                    // Ids 13 and 15 are the previous and next page buttons for the list that
                    // PageInfoText describes. The top list and the Archive list have their own
                    // buttons at 49/51 and 32/33.
                    global::Microsoft.UI.Xaml.Controls.Button element13 = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element13).Click += new global::Microsoft.UI.Xaml.RoutedEventHandler(BTN_PrevPage_Click);
                }
                break;
            case 15:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element15 = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element15).Click += new global::Microsoft.UI.Xaml.RoutedEventHandler(BTN_NextPage_Click);
                }
                break;
            case 16:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element16 = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element16).Click += new global::Microsoft.UI.Xaml.RoutedEventHandler(BTN_CloseDetalle_Click);
                }
                break;
            case 17:
                // The variants list is only stored. Its items and selection are read or filled
                // through the field, not through events.
                LV_Variantes = target.As<global::Microsoft.UI.Xaml.Controls.ListView>();
                break;
            case 19:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element19 = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element19).Click += new global::Microsoft.UI.Xaml.RoutedEventHandler(BTN_Añadir_Click);
                }
                break;
            case 20:
                {
                    // Each image gets three handlers: Tapped for the click action, and
                    // PointerEntered with PointerExited for hover. Id 30 attaches the same three
                    // to a second image, so both images share hover and tap behaviour.
                    global::Microsoft.UI.Xaml.Controls.Image element20 = target.As<global::Microsoft.UI.Xaml.Controls.Image>();
                    ((global::Microsoft.UI.Xaml.UIElement)element20).Tapped += new global::Microsoft.UI.Xaml.Input.TappedEventHandler(Imagen_Tapped);
                    ((global::Microsoft.UI.Xaml.UIElement)element20).PointerEntered += new global::Microsoft.UI.Xaml.Input.PointerEventHandler(IMG_PointerEntered);
                    ((global::Microsoft.UI.Xaml.UIElement)element20).PointerExited += new global::Microsoft.UI.Xaml.Input.PointerEventHandler(IMG_PointerExited);
                }
                break;
            case 21:
                IR_Compartidos = target.As<global::Microsoft.UI.Xaml.Controls.ItemsRepeater>();
                break;
            case 23:
                {
                    // Each item card gets Loaded and ContextRequested. The same id 23 also appears
                    // in GetBindingConnector, so this Border is a template root with its own
                    // compiled bindings, one instance for each displayed item.
                    global::Microsoft.UI.Xaml.Controls.Border element23 = target.As<global::Microsoft.UI.Xaml.Controls.Border>();
                    ((global::Microsoft.UI.Xaml.FrameworkElement)element23).Loaded += new global::Microsoft.UI.Xaml.RoutedEventHandler(Card_Loaded);
                    ((global::Microsoft.UI.Xaml.UIElement)element23).ContextRequested += new global::Windows.Foundation.TypedEventHandler<global::Microsoft.UI.Xaml.UIElement, global::Microsoft.UI.Xaml.Input.ContextRequestedEventArgs>(Card_ContextRequested);
                }
                break;
            case 25:
                {
                    // Delete item for a menu distinct from the ones at 5/82 and 6/83, which call
                    // MI_EliminarDescarga_Click and MI_EliminarDeLista_Click.
                    global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem element25 = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    element25.Click += new global::Microsoft.UI.Xaml.RoutedEventHandler(MF_Eliminar_Click);
                }
                break;
            case 27:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element27 = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element27).Click += new global::Microsoft.UI.Xaml.RoutedEventHandler(BTN_Añadir_Click);
                }
                break;
            case 30:
                {
                    global::Microsoft.UI.Xaml.Controls.Image element30 = target.As<global::Microsoft.UI.Xaml.Controls.Image>();
                    ((global::Microsoft.UI.Xaml.UIElement)element30).Tapped += new global::Microsoft.UI.Xaml.Input.TappedEventHandler(Imagen_Tapped);
                    ((global::Microsoft.UI.Xaml.UIElement)element30).PointerEntered += new global::Microsoft.UI.Xaml.Input.PointerEventHandler(IMG_PointerEntered);
                    ((global::Microsoft.UI.Xaml.UIElement)element30).PointerExited += new global::Microsoft.UI.Xaml.Input.PointerEventHandler(IMG_PointerExited);
                }
                break;
            case 32:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element32 = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element32).Click += new global::Microsoft.UI.Xaml.RoutedEventHandler(BTN_ArchivePrevPage_Click);
                }
                break;
            case 33:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element33 = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element33).Click += new global::Microsoft.UI.Xaml.RoutedEventHandler(BTN_ArchiveNextPage_Click);
                }
                break;
            case 34:
                // The progress ring is kept as a field so the Archive.org search can show and hide
                // it.
                PR_ArchiveSearch = target.As<global::Microsoft.UI.Xaml.Controls.ProgressRing>();
                break;
            case 35:
                IR_ArchiveOrg = target.As<global::Microsoft.UI.Xaml.Controls.ItemsRepeater>();
                break;
            case 39:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element39 = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element39).Click += new global::Microsoft.UI.Xaml.RoutedEventHandler(BTN_ArchiveDownload_Click);
                }
                break;
            case 40:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element40 = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element40).Click += new global::Microsoft.UI.Xaml.RoutedEventHandler(BTN_ArchiveOpen_Click);
                }
                break;
            case 47:
                // KeyDown is attached to the Archive query box, so a key press there, not only the
                // search button at id 48, can be handled.
                TB_ArchiveQuery = target.As<global::Microsoft.UI.Xaml.Controls.TextBox>();
                ((global::Microsoft.UI.Xaml.UIElement)TB_ArchiveQuery).KeyDown += new global::Microsoft.UI.Xaml.Input.KeyEventHandler(TB_ArchiveQuery_KeyDown);
                break;
            case 48:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element48 = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element48).Click += new global::Microsoft.UI.Xaml.RoutedEventHandler(BTN_ArchiveSearch_Click);
                }
                break;
            case 49:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element49 = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element49).Click += new global::Microsoft.UI.Xaml.RoutedEventHandler(BTN_TopPrevPage_Click);
                }
                break;
            case 51:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element51 = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element51).Click += new global::Microsoft.UI.Xaml.RoutedEventHandler(BTN_TopNextPage_Click);
                }
                break;
            case 52:
                SV_TopTorrents = target.As<global::Microsoft.UI.Xaml.Controls.ScrollViewer>();
                break;
            case 53:
                TopEmptyState = target.As<global::Microsoft.UI.Xaml.Controls.StackPanel>();
                break;
            case 54:
                IR_TopTorrents = target.As<global::Microsoft.UI.Xaml.Controls.ItemsRepeater>();
                break;
            case 56:
                {
                    // Loaded runs each time a top-torrent card enters the tree. Id 56 also builds
                    // a binding object whose converter lookup root is the page.
                    global::Microsoft.UI.Xaml.Controls.Border element56 = target.As<global::Microsoft.UI.Xaml.Controls.Border>();
                    ((global::Microsoft.UI.Xaml.FrameworkElement)element56).Loaded += new global::Microsoft.UI.Xaml.RoutedEventHandler(TopTorrentCard_Loaded);
                }
                break;
            case 60:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element60 = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element60).Click += new global::Microsoft.UI.Xaml.RoutedEventHandler(BTN_TopDescargar_Click);
                }
                break;
            case 61:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element61 = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element61).Click += new global::Microsoft.UI.Xaml.RoutedEventHandler(BTN_TopCompartir_Click);
                }
                break;
            case 64:
                {
                    // This Border reacts only to Tapped and is never stored, so the handler finds
                    // its item through sender.
                    global::Microsoft.UI.Xaml.Controls.Border element64 = target.As<global::Microsoft.UI.Xaml.Controls.Border>();
                    ((global::Microsoft.UI.Xaml.UIElement)element64).Tapped += new global::Microsoft.UI.Xaml.Input.TappedEventHandler(TopTorrentImage_Tapped);
                }
                break;
            case 73:
                // Unlike most buttons, the period buttons Actual and Semanal are also stored in
                // fields. Code can then change their look or state, for example to mark which
                // period is selected.
                BTN_TopActual = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)BTN_TopActual).Click += new global::Microsoft.UI.Xaml.RoutedEventHandler(BTN_TopActual_Click);
                break;
            case 74:
                BTN_TopSemanal = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)BTN_TopSemanal).Click += new global::Microsoft.UI.Xaml.RoutedEventHandler(BTN_TopSemanal_Click);
                break;
            case 75:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element75 = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element75).Click += new global::Microsoft.UI.Xaml.RoutedEventHandler(BTN_TopTorrents_Click);
                }
                break;
            case 76:
                TB_TopPirateBayTitle = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                break;
            case 77:
                IR_Torrents = target.As<global::Microsoft.UI.Xaml.Controls.ItemsRepeater>();
                break;
            case 79:
                {
                    // The torrent card handles RightTapped here, while the card at id 23 uses
                    // ContextRequested for its menu. Id 79 also receives compiled template
                    // bindings in GetBindingConnector.
                    global::Microsoft.UI.Xaml.Controls.Border element79 = target.As<global::Microsoft.UI.Xaml.Controls.Border>();
                    ((global::Microsoft.UI.Xaml.UIElement)element79).RightTapped += new global::Microsoft.UI.Xaml.Input.RightTappedEventHandler(Torrent_RightTapped);
                }
                break;
            case 80:
                {
                    global::Microsoft.UI.Xaml.Controls.MenuFlyout element80 = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyout>();
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.FlyoutBase)element80).Opening += new global::System.EventHandler<object>(TorrentContextFlyout_Opening);
                }
                break;
            case 81:
                {
                    global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem element81 = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    element81.Click += new global::Microsoft.UI.Xaml.RoutedEventHandler(MI_Compartir_Click);
                }
                break;
            case 82:
                {
                    global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem element82 = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    element82.Click += new global::Microsoft.UI.Xaml.RoutedEventHandler(MI_EliminarDescarga_Click);
                }
                break;
            case 83:
                {
                    global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem element83 = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    element83.Click += new global::Microsoft.UI.Xaml.RoutedEventHandler(MI_EliminarDeLista_Click);
                }
                break;
            case 86:
                {
                    // BTN_Accion_Click is attached to every button created for this id, once per
                    // displayed item if the button sits inside an item template.
                    global::Microsoft.UI.Xaml.Controls.Button element86 = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element86).Click += new global::Microsoft.UI.Xaml.RoutedEventHandler(BTN_Accion_Click);
                }
                break;
            case 95:
                // Both SelectionChanged and Tapped are attached. Tapping the item that is already
                // selected raises Tapped but no SelectionChanged, so the two handlers together
                // cover both cases.
                LV_Categorias = target.As<global::Microsoft.UI.Xaml.Controls.ListView>();
                ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)LV_Categorias).SelectionChanged += new global::Microsoft.UI.Xaml.Controls.SelectionChangedEventHandler(LV_Categorias_SelectionChanged);
                ((global::Microsoft.UI.Xaml.UIElement)LV_Categorias).Tapped += new global::Microsoft.UI.Xaml.Input.TappedEventHandler(LV_Categorias_Tapped);
                break;
            case 100:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element100 = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element100).Click += new global::Microsoft.UI.Xaml.RoutedEventHandler(BTN_TopTorrents_Click);
                }
                break;
            case 101:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element101 = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element101).Click += new global::Microsoft.UI.Xaml.RoutedEventHandler(BTN_ArchiveOrg_Click);
                }
                break;
            case 102:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element102 = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element102).Click += new global::Microsoft.UI.Xaml.RoutedEventHandler(BTN_Compartidos_Click);
                }
                break;
            case 103:
                // The toolbar buttons from here to BTN_Ordenar are stored as fields as well as
                // given Click handlers. Their visibility or enabled state can then be changed from
                // code.
                BTN_Recargar = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)BTN_Recargar).Click += new global::Microsoft.UI.Xaml.RoutedEventHandler(BTN_Recargar_Click);
                break;
            case 104:
                BTN_AñadirTorrent = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)BTN_AñadirTorrent).Click += new global::Microsoft.UI.Xaml.RoutedEventHandler(BTN_AñadirTorrent_Click);
                break;
            case 105:
                BTN_AñadirCategoria = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)BTN_AñadirCategoria).Click += new global::Microsoft.UI.Xaml.RoutedEventHandler(BTN_AñadirCategoria_Click);
                break;
            case 106:
                TB_Buscar = target.As<global::Microsoft.UI.Xaml.Controls.TextBox>();
                // TextChanged fires on every edit, including changes made by setting Text from
                // code. The search filter therefore reruns on each keystroke.
                TB_Buscar.TextChanged += new global::Microsoft.UI.Xaml.Controls.TextChangedEventHandler(TB_Buscar_TextChanged);
                break;
            case 107:
                BTN_Ordenar = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)BTN_Ordenar).Click += new global::Microsoft.UI.Xaml.RoutedEventHandler(BTN_Ordenar_Click);
                break;
            case 108:
                CB_Categorias = target.As<global::Microsoft.UI.Xaml.Controls.ComboBox>();
                ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)CB_Categorias).SelectionChanged += new global::Microsoft.UI.Xaml.Controls.SelectionChangedEventHandler(CB_Categorias_SelectionChanged);
                break;
        }
        // Set after every call, including ids that matched no case. It records that at least one
        // connection was made, not which ones.
        _contentLoaded = true;
    }

    /// <summary>
    /// Returns a binding connector for ids that use compiled x:Bind and null for all others. Id 1
    /// is the page, with this as its data root. Ids 23, 37, 56, 79 and 97 are template roots bound
    /// to their own DataContext, which is the item the repeater or list gives them.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler", "3.0.0.2509")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Microsoft.UI.Xaml.Markup.IComponentConnector GetBindingConnector(int connectionId, object target)
    {
        // Stays null for ids without bindings, telling the caller that this element needs no
        // binding setup.
        global::Microsoft.UI.Xaml.Markup.IComponentConnector returnValue = null;
        switch(connectionId)
        {
        case 1:
            {
                global::Microsoft.UI.Xaml.Controls.Page element1 = (global::Microsoft.UI.Xaml.Controls.Page)target;
                TorrentsPanel_obj1_Bindings bindings = new TorrentsPanel_obj1_Bindings();
                returnValue = bindings;
                // The page's root bindings read from the page instance itself, so the captions
                // above and other page members are reachable in markup.
                bindings.SetDataRoot(this);
                // Keeps the binding object in Bindings. Calls such as Bindings.Update() can then
                // refresh every root-level x:Bind after code changes values without a change
                // notification.
                this.Bindings = bindings;
                ((global::Microsoft.UI.Xaml.FrameworkElement)element1).Loading += bindings.Loading;
                global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.SetDataTemplateComponent(element1, bindings);
            }
            break;
        case 23:
            {
                global::Microsoft.UI.Xaml.Controls.Border element23 = (global::Microsoft.UI.Xaml.Controls.Border)target;
                TorrentsPanel_obj23_Bindings bindings = new TorrentsPanel_obj23_Bindings();
                returnValue = bindings;
                // The data root is the element's current DataContext, which for a template
                // instance is its item.
                bindings.SetDataRoot(element23.DataContext);
                ((global::Microsoft.UI.Xaml.FrameworkElement)element23).DataContextChanged += bindings.DataContextChangedHandler;
                // Attaches the binding object to the element, so the framework can find and drive
                // it during item realization and recycling.
                global::Microsoft.UI.Xaml.DataTemplate.SetExtensionInstance(element23, bindings);
                global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.SetDataTemplateComponent(element23, bindings);
            }
            break;
        case 37:
            {
                global::Microsoft.UI.Xaml.Controls.Border element37 = (global::Microsoft.UI.Xaml.Controls.Border)target;
                TorrentsPanel_obj37_Bindings bindings = new TorrentsPanel_obj37_Bindings();
                returnValue = bindings;
                bindings.SetDataRoot(element37.DataContext);
                ((global::Microsoft.UI.Xaml.FrameworkElement)element37).DataContextChanged += bindings.DataContextChangedHandler;
                global::Microsoft.UI.Xaml.DataTemplate.SetExtensionInstance(element37, bindings);
                global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.SetDataTemplateComponent(element37, bindings);
            }
            break;
        case 56:
            {
                global::Microsoft.UI.Xaml.Controls.Border element56 = (global::Microsoft.UI.Xaml.Controls.Border)target;
                TorrentsPanel_obj56_Bindings bindings = new TorrentsPanel_obj56_Bindings();
                returnValue = bindings;
                bindings.SetDataRoot(element56.DataContext);
                // The data root here is an item, not the page, so the converter lookup root is set
                // to this. Any converters the template names are then resolved from the page.
                bindings.SetConverterLookupRoot(this);
                ((global::Microsoft.UI.Xaml.FrameworkElement)element56).DataContextChanged += bindings.DataContextChangedHandler;
                global::Microsoft.UI.Xaml.DataTemplate.SetExtensionInstance(element56, bindings);
                global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.SetDataTemplateComponent(element56, bindings);
            }
            break;
        case 79:
            {
                global::Microsoft.UI.Xaml.Controls.Border element79 = (global::Microsoft.UI.Xaml.Controls.Border)target;
                TorrentsPanel_obj79_Bindings bindings = new TorrentsPanel_obj79_Bindings();
                returnValue = bindings;
                bindings.SetDataRoot(element79.DataContext);
                // Same converter setup as id 56, for the card template at id 79.
                bindings.SetConverterLookupRoot(this);
                ((global::Microsoft.UI.Xaml.FrameworkElement)element79).DataContextChanged += bindings.DataContextChangedHandler;
                global::Microsoft.UI.Xaml.DataTemplate.SetExtensionInstance(element79, bindings);
                global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.SetDataTemplateComponent(element79, bindings);
            }
            break;
        case 97:
            {
                global::Microsoft.UI.Xaml.Controls.StackPanel element97 = (global::Microsoft.UI.Xaml.Controls.StackPanel)target;
                TorrentsPanel_obj97_Bindings bindings = new TorrentsPanel_obj97_Bindings();
                returnValue = bindings;
                // Same per-item pattern for a StackPanel template, without a converter root. Its
                // bindings need only the item itself.
                bindings.SetDataRoot(element97.DataContext);
                ((global::Microsoft.UI.Xaml.FrameworkElement)element97).DataContextChanged += bindings.DataContextChangedHandler;
                global::Microsoft.UI.Xaml.DataTemplate.SetExtensionInstance(element97, bindings);
                global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.SetDataTemplateComponent(element97, bindings);
            }
            break;
        }
        return returnValue;
    }

    internal static bool IsHttpUrl(global::System.String url) {
        global::System.Uri uri;
        return global::System.Uri.TryCreate(url, UriKind.Absolute, out uri)
            && (uri.Scheme == global::System.Uri.UriSchemeHttp
                || uri.Scheme == global::System.Uri.UriSchemeHttps);
    }

}
