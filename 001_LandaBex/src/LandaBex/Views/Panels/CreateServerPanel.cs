/*
 * Drives a WinUI page with two jobs: it builds a CrearServidorDto from form input and submits it,
 * and it browses an existing server's file tree so files can be flagged as configuration or log
 * files. The page is its own DataContext, so bindings read NuevoServidor and the notifying
 * properties directly. Nearly every input handler ends by calling ValidarPreparacionServidor to
 * refresh the readiness banner. Submission runs ValidarCrearServidor, then a case-insensitive name
 * check against the servers loaded at startup, then passes the returned task id to
 * CreandoServidorPopup. Choosing ServidorSeleccionado loads its file tree, and the tree's
 * right-click menu calls the API with the server id and the selected file's path, updating local
 * flags only after each call succeeds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using LandaBex.Domain;
using LandaBex.Helpers;
using LandaBex.Models.Steam;
using LandaBex.Services.Api;
using LandaBex.Views.Popups;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;



namespace LandaBex.Views.Panels;

public sealed partial class CreateServerPanel : Page, System.ComponentModel.INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Position in ImagenesEncontradas of the image being shown. BuscarImagenesAsync resets it to 0
    /// whenever the list is refilled, and ImagenSiguiente_Click wraps it, so MostrarImagenActual
    /// can index the list directly.
    /// </summary>
    private int _indiceImagenActual = 0;
    /// <summary>
    /// Backing field for the preview image. UrlImagen_TextChanged replaces it, and the setter
    /// raises PropertyChanged so a bound Image control reloads.
    /// </summary>
    private BitmapImage _imagenPreview;
    public BitmapImage ImagenPreview
    {
        get => _imagenPreview;
        set
        {
            _imagenPreview = value;
            OnPropertyChanged(nameof(ImagenPreview));
        }
    }

    /// <summary>
    /// Client used for server creation, uploads, the file tree and the context-menu actions. The
    /// loading and resource-picking paths use _serverApi or a fresh client instead.
    /// </summary>
    private CrearServerApiClient CreateServerAPI;

    /// <summary>
    /// Holds the file last right-clicked in the tree. The config actions read its Name and flip its
    /// EsConfigurable flag after the API call, so it must be set before the menu items run.
    /// </summary>
    private FileTreeNodeDto? _archivoSeleccionado { get; set; }





    private readonly CrearServerApiClient _serverApi = new CrearServerApiClient(new HttpClient());
    public CrearServidorDto NuevoServidor { get; } = new CrearServidorDto();
    public ObservableCollection<string> ImagenesEncontradas { get; } = new();
    /// <summary>
    /// Fixed suggestions for the Steam branch field. ValidarCrearServidor still rejects any branch
    /// text that contains whitespace.
    /// </summary>
    public ObservableCollection<string> RamasSteamComunes { get; } = new()
{
    "public",
    "beta"
};

public ObservableCollection<FileTreeNodeDto> ArbolArchivos { get; } = new();
public ObservableCollection<ServidorResumenDto> Servidores { get; } = new();

    public ObservableCollection<SteamAppComboItem> SteamAppResults { get; } = new();

    private char[] separadores = new[] { ' ', '_', '-' };
    private ServidorResumenDto? _servidorSeleccionado;



    /// <summary>
    /// Starts in the "missing data" state because a fresh CrearServidorDto cannot meet the seven
    /// conditions in ValidarPreparacionServidor.
    /// </summary>
    private string _estadoPreparacionTexto = "FALTAN DATOS PARA CREAR EL SERVIDOR";
    private Microsoft.UI.Xaml.Media.Brush _estadoPreparacionColor =
        new Microsoft.UI.Xaml.Media.SolidColorBrush(Microsoft.UI.Colors.IndianRed);

    public CreateServerPanel()
    {
        InitializeComponent();
        // Setting DataContext to the page itself is what lets XAML bindings resolve NuevoServidor,
        // the collections and the notifying properties below.
        this.DataContext = this;

        this.Loaded += CreateServerPanel_Loaded;
        CreateServerAPI = new CrearServerApiClient(new HttpClient());

    }

    /// <summary>
    /// async void because it is an event handler. Any failure is caught and shown in a dialog so it
    /// does not escape the UI thread.
    /// </summary>
    private async void CreateServerPanel_Loaded(object sender, RoutedEventArgs e)
    {
        try
        {
            List<ServidorResumenDto> servidores =
                await _serverApi.ListarServidoresAsync();

            // The list is cleared only after the fetch succeeds, so a failed request keeps
            // whatever Servidores already held.
            Servidores.Clear();

            foreach (var servidor in servidores)
                Servidores.Add(servidor);
        }
        catch (Exception ex)
        {
            await MostrarErrorAsync($"No se pudo cargar la lista de servidores:\n{ex.Message}");
        }
    }

    /// <summary>
    /// ContentDialog needs the page's XamlRoot in WinUI 3 to know which window to show in, so every
    /// dialog here copies this.XamlRoot.
    /// </summary>
    private async Task MostrarErrorAsync(string mensaje)
    {
        ContentDialog errorDialog = new ContentDialog
        {
            Title = "Error",
            Content = mensaje,
            CloseButtonText = "Aceptar",
            XamlRoot = this.XamlRoot
        };

        await errorDialog.ShowAsync();
    }

    /// <summary>
    /// Three gates run in order before anything is sent: field validation, then the duplicate-name
    /// check, then the API call. Each failure shows its own dialog and stops.
    /// </summary>
    private async void CrearServidor_Click(object sender, RoutedEventArgs e)
    {
        if (!ValidarCrearServidor(out string error))
        {
            ContentDialog validationDialog = new ContentDialog
            {
                Title = "Datos inválidos",
                Content = error,
                CloseButtonText = "Aceptar",
                XamlRoot = this.XamlRoot
            };

            await validationDialog.ShowAsync();
            return;
        }

        // Compares against the names loaded in CreateServerPanel_Loaded, ignoring case, so "Rust"
        // and "rust" count as the same. Entries with a null nombre never match.
        bool nombreExiste = Servidores.Any(s =>
            s.nombre?.Equals(NuevoServidor.NombreServidor, StringComparison.OrdinalIgnoreCase) ?? false);

        if (nombreExiste)
        {
            ContentDialog msg = new ContentDialog
            {
                Title = "Error",
                Content = "Ya existe un servidor con ese nombre.",
                CloseButtonText = "Aceptar",
                XamlRoot = this.XamlRoot
            };

            await msg.ShowAsync();
            return;
        }

        try
        {
            // The server returns a task id instead of a finished server. CreandoServidorPopup
            // receives that id and the same client, presumably to follow the task until it closes.
            Guid tareaId = await CreateServerAPI.CrearServidorAsync(NuevoServidor);

            var popup = new CreandoServidorPopup(
                tareaId,
                CreateServerAPI,
                this.XamlRoot
            );

            await popup.ShowAsync();
        }
        catch (Exception ex)
        {
            ContentDialog errorDialog = new ContentDialog
            {
                Title = "Error",
                Content = $"No se pudo iniciar la creación del servidor:\n{ex.Message}",
                CloseButtonText = "Aceptar",
                XamlRoot = this.XamlRoot
            };

            await errorDialog.ShowAsync();
        }
    }

    public string EstadoPreparacionTexto
    {
        get => _estadoPreparacionTexto;
        set
        {
            _estadoPreparacionTexto = value;
            OnPropertyChanged(nameof(EstadoPreparacionTexto));
        }
    }

    public Microsoft.UI.Xaml.Media.Brush EstadoPreparacionColor
    {
        get => _estadoPreparacionColor;
        set
        {
            _estadoPreparacionColor = value;
            OnPropertyChanged(nameof(EstadoPreparacionColor));
        }
    }

    /// <summary>
    /// Drives only the banner text and color. It demands that seven fields be filled, which is
    /// stricter than ValidarCrearServidor, so the banner can read "missing data" while submission
    /// is still accepted.
    /// </summary>
    private void ValidarPreparacionServidor()
    {
        bool preparado =
            !string.IsNullOrWhiteSpace(NuevoServidor.NombreServidor) &&
            NuevoServidor.SteamAppId > 0 &&
            !string.IsNullOrWhiteSpace(NuevoServidor.UrlConexion) &&
            !string.IsNullOrWhiteSpace(NuevoServidor.InfoServer) &&
            !string.IsNullOrWhiteSpace(NuevoServidor.ServidorIcono) &&
            !string.IsNullOrWhiteSpace(NuevoServidor.UrlImagenLauncher) &&
            !string.IsNullOrWhiteSpace(NuevoServidor.UrlImagenServidor);

        if (preparado)
        {
            EstadoPreparacionTexto = "TODO LISTO PARA CREAR EL SERVIDOR";
            EstadoPreparacionColor = new SolidColorBrush(Colors.LightGreen);
        }
        else
        {
            EstadoPreparacionTexto = "FALTAN DATOS PARA CREAR EL SERVIDOR";
            EstadoPreparacionColor = new SolidColorBrush(Colors.IndianRed);
        }
    }

    /// <summary>
    /// Returns false with a user-facing message for the first rule broken. The Steam branch and
    /// image URL are optional, but if present they must have no whitespace and must be an absolute
    /// http or https address.
    /// </summary>
    private bool ValidarCrearServidor(out string error)
    {
        if (string.IsNullOrWhiteSpace(NuevoServidor.NombreServidor))
        {
            error = "El nombre del servidor es obligatorio.";
            return false;
        }

        if (NuevoServidor.SteamAppId <= 0)
        {
            error = "El Steam App ID es obligatorio y debe ser un número válido.";
            return false;
        }

        if (!string.IsNullOrWhiteSpace(NuevoServidor.SteamBeta) &&
            NuevoServidor.SteamBeta.Any(char.IsWhiteSpace))
        {
            error = "La rama Steam no puede contener espacios.";
            return false;
        }

        if (!string.IsNullOrWhiteSpace(NuevoServidor.UrlImagenServidor))
        {
            if (!Uri.TryCreate(NuevoServidor.UrlImagenServidor, UriKind.Absolute, out Uri? imagenUri) ||
                (imagenUri.Scheme != Uri.UriSchemeHttp && imagenUri.Scheme != Uri.UriSchemeHttps))
            {
                error = "La URL de la imagen no es válida.";
                return false;
            }
        }

        error = string.Empty;
        return true;
    }

    /// <summary>
    /// Searches for cover images from the typed name once the field loses focus, then refreshes the
    /// banner because the search can fill UrlImagenServidor.
    /// </summary>
    private async void NombreServidor_LostFocus(object sender, RoutedEventArgs e)
    {
        // Si están vacíos, no busca
        if (String.IsNullOrEmpty(NuevoServidor.NombreServidor)) return;

        await BuscarImagenesAsync();
        ValidarPreparacionServidor();
    }

    /// <summary>
    /// Any text that int.Parse rejects resets the App ID to 0 and empties the box. This covers
    /// empty text, non-digits and values above int.MaxValue. For example, "440" stores 440, while
    /// "44a" clears the field.
    /// </summary>
    private void CB_SteamAppId_TextChanged(object sender, Microsoft.UI.Xaml.Controls.TextChangedEventArgs e)
    {
        try
        {
            NuevoServidor.SteamAppId = int.Parse(CB_SteamAppId.Text);
            // Only a successful parse refreshes the banner here. After a reset, the LostFocus
            // handler below is what re-evaluates it.
            ValidarPreparacionServidor();


        }
        catch (Exception x)
        {
            NuevoServidor.SteamAppId = 0;
            CB_SteamAppId.Text = "";
        }
    }

    private void CB_SteamAppId_LostFocus(object sender, RoutedEventArgs e)
    {
        ValidarPreparacionServidor();
    }

    /// <summary>
    /// Returns the part of the trimmed input before the first space, underscore or hyphen. For
    /// example, "  Ark_Survival-Evolved " trims to "Ark_Survival-Evolved" and gives "Ark". Blank
    /// input gives an empty string.
    /// </summary>
    public static string ObtenerPrimerValor(string input)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(input))
                return string.Empty;

            var separadores = new[] { ' ', '_', '-' };

            // A count of 2 splits only at the first separator, and RemoveEmptyEntries skips
            // leading separators, so "_Ark" also gives "Ark". Input made only of separators yields
            // no entries, and FirstOrDefault returns null.
            var primerTexto = input.Trim()
                .Split(separadores, 2, StringSplitOptions.RemoveEmptyEntries)
                .FirstOrDefault();

            return primerTexto ?? string.Empty;
        }
        catch (Exception ex)
        {
            return input;
        }
    }

    /// <summary>
    /// Refills ImagenesEncontradas from an internet image search and shows the first result. The
    /// first word of the name is only used as a guard; the search itself receives the full
    /// NombreServidor.
    /// </summary>
    private async Task BuscarImagenesAsync()
    {
        ImagenesEncontradas.Clear();
        // Reset together with the Clear so the index never points past the new list.
        _indiceImagenActual = 0;

        if (string.IsNullOrWhiteSpace(ObtenerPrimerValor(NuevoServidor.NombreServidor)))
        {
            ContentDialog giveMe = new ContentDialog
            {
                Title = "ATENCION: - Debe indicar lo siguente:",
                Content = "Indique el Nombre del Servidor para tener una referencia de la imagen.",
                CloseButtonText = "Aceptar",
                XamlRoot = this.XamlRoot
            };
            await giveMe.ShowAsync();
        }
        else
        {
            List<string>? links =
                await ImageInternetHelper.GetImagesFromInternet(
                    NuevoServidor.NombreServidor,
                    200,
                    300,
                    ImageSourceType.QwantImages);

            // A null result gets the "nothing found" dialog. An empty list falls through to the
            // else branch, adds nothing, and MostrarImagenActual then returns early.
            if (links == null)
            {
                ContentDialog giveMe2 = new ContentDialog
                {
                    Title = "Busqueda de portada automática:",
                    Content = "Se ha intentado encontrar la imagen relacionada por el 'Nombre del Servidor' que has indicado, pero no se ha encontrado ningun resultado, te recomiendo que primero pongas el nombre del juego y cuando la portada este establecida lo cambies a tu gusto.",
                    CloseButtonText = "Aceptar",
                    XamlRoot = this.XamlRoot
                };
                await giveMe2.ShowAsync();
            }
            else
            {
                foreach (var link in links)
                    ImagenesEncontradas.Add(link);

                MostrarImagenActual();
            }
        }
    }

    /// <summary>
    /// Shows the entry at _indiceImagenActual in three places: NuevoServidor.UrlImagenServidor, the
    /// URL text box and the cover Image. The image is set only when the string parses as an
    /// absolute URI.
    /// </summary>
    private void MostrarImagenActual()
    {
        if (ImagenesEncontradas.Count == 0) return;

        var url = ImagenesEncontradas[_indiceImagenActual];
        NuevoServidor.UrlImagenServidor = url;

        UrlImagen.Text = url;

        if (Uri.TryCreate(url, UriKind.Absolute, out var uri))
            IMG_Cover.Source = new BitmapImage(uri);
    }

    private async void BT_BuscarImagen(object sender, RoutedEventArgs e)
    {
        await BuscarImagenesAsync();
        ValidarPreparacionServidor();
    }


    private void ImagenSiguiente_Click(object sender, RoutedEventArgs e)
    {
        if (ImagenesEncontradas.Count == 0) return;

        // Wraps to the start. With 3 images, index 2 becomes 3, which is not below Count, so it
        // goes back to 0.
        _indiceImagenActual++;
        if (_indiceImagenActual >= ImagenesEncontradas.Count)
            _indiceImagenActual = 0;

        MostrarImagenActual();
        ValidarPreparacionServidor();
    }

    /// <summary>
    /// Reads the URL from NuevoServidor.UrlImagenServidor, not from the sender's text. The preview
    /// changes only when that value is an absolute URI; otherwise the previous preview stays.
    /// </summary>
    private void UrlImagen_TextChanged(object sender, Microsoft.UI.Xaml.Controls.TextChangedEventArgs e)
    {
        if (Uri.TryCreate(NuevoServidor.UrlImagenServidor, UriKind.Absolute, out Uri? uri))
        {
            ImagenPreview = new BitmapImage(uri);
        }
    }

    /// <summary>
    /// CallerMemberName fills the name when called from inside a property. The setters here still
    /// pass nameof explicitly.
    /// </summary>
    private void OnPropertyChanged([CallerMemberName] string name = null)
    {
        PropertyChanged?.Invoke(this,
            new PropertyChangedEventArgs(name));
    }


    /// <summary>
    /// The three "select existing" buttons share one pattern: run the picker, show any exception in
    /// a dialog, then refresh the banner whether or not a resource was chosen.
    /// </summary>
    private async void BT_SeleccionarIconoIco_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            await ElegirIconoExistenteAsync();
        }
        catch (Exception ex)
        {
            await MostrarErrorAsync(ex.Message);
        }
        ValidarPreparacionServidor();
    }

    private async void BT_SeleccionarPortadaLauncher_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            await ElegirImagenExistenteAsync();
        }
        catch (Exception ex)
        {
            await MostrarErrorAsync(ex.Message);
        }
        ValidarPreparacionServidor();
    }

    private async void BT_SeleccionarCoverServidor_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            await ElegirPortadaExistenteAsync();
        }
        catch (Exception ex)
        {
            await MostrarErrorAsync(ex.Message);
        }
        ValidarPreparacionServidor();
    }


    /// <summary>
    /// Lists launcher images from the server and lets the user pick one. On confirm, it stores the
    /// resource's Nombre in UrlImagenLauncher and previews it from its Url. An invalid Url makes
    /// new Uri throw, and the calling click handler catches that.
    /// </summary>
    private async Task ElegirImagenExistenteAsync()
    {
        var api = new CrearServerApiClient(new HttpClient());

        var imagenes = await api.ObtenerImagenesServidorAsync();

        var popup = new SeleccionarRecursoPopup(
            ServerResourceType.Image,
            imagenes,
            this.XamlRoot);

        var result = await popup.ShowAsync();

        if (result == ContentDialogResult.Primary &&
            popup.RecursoSeleccionado != null)
        {
            NuevoServidor.UrlImagenLauncher =
                popup.RecursoSeleccionado.Nombre;

            IMG_PortadaLauncher.Source =
                new BitmapImage(
                    new Uri(popup.RecursoSeleccionado.Url));
        }
    }

    /// <summary>
    /// Same flow as the launcher image, but for icons. The icon's Nombre goes into ServidorIcono.
    /// </summary>
    private async Task ElegirIconoExistenteAsync()
    {
        var api = new CrearServerApiClient(new HttpClient());

        var iconos = await api.ObtenerIconosServidorAsync();

        var popup = new SeleccionarRecursoPopup(
            ServerResourceType.Icon,
            iconos,
            this.XamlRoot);

        var result = await popup.ShowAsync();

        if (result == ContentDialogResult.Primary &&
            popup.RecursoSeleccionado != null)
        {
            NuevoServidor.ServidorIcono =
                popup.RecursoSeleccionado.Nombre;

            IMG_IconoServidor.Source =
                new BitmapImage(
                    new Uri(popup.RecursoSeleccionado.Url));
        }
    }

    /// <summary>
    /// Same flow for covers, except that here the resource's Url, not its Nombre, is stored in
    /// UrlImagenServidor. This overwrites any image chosen through the search results.
    /// </summary>
    private async Task ElegirPortadaExistenteAsync()
    {
        var api = new CrearServerApiClient(new HttpClient());

        var portadas = await api.ObtenerPortadasServidorAsync();

        var popup = new SeleccionarRecursoPopup(
            ServerResourceType.Cover,
            portadas,
            this.XamlRoot);

        var result = await popup.ShowAsync();

        if (result == ContentDialogResult.Primary &&
            popup.RecursoSeleccionado != null)
        {
            NuevoServidor.UrlImagenServidor =
                popup.RecursoSeleccionado.Url;

            IMG_Cover.Source =
                new BitmapImage(
                    new Uri(popup.RecursoSeleccionado.Url));
        }
    }





    /// <summary>
    /// SubirImagenPopup is async void, so this ValidarPreparacionServidor runs as soon as the popup
    /// method reaches its first await. The popup method calls it again after the dialog closes,
    /// which is the call that reflects the upload.
    /// </summary>
    private void BT_SubirImagenLauncher(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        SubirImagenPopup();
        ValidarPreparacionServidor();
    }

    private void BT_SubirIcono_Click(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        SubirIconoPopup();
        ValidarPreparacionServidor();
    }



    /// <summary>
    /// Opens the upload dialog for an icon. If the user confirms and AssetSubido is set, it records
    /// the uploaded asset's Nombre as ServidorIcono. Errors from listing or uploading are shown in
    /// a dialog, and the banner is refreshed at the end either way.
    /// </summary>
    private async void SubirIconoPopup()
    {
        try
        {
            var iconos = await CreateServerAPI.ObtenerIconosServidorAsync();

            var popup = new SubirAssetPopup(
                ServerUploadType.Icon,
                CreateServerAPI,
                this.XamlRoot);

            var result = await popup.ShowAsync();

            if (result == ContentDialogResult.Primary && popup.AssetSubido != null)
            {
                NuevoServidor.ServidorIcono =
                    popup.AssetSubido.Nombre;
            }
        }
        catch (Exception ex)
        {
            await MostrarErrorAsync(ex.Message);
        }

        ValidarPreparacionServidor();
    }

    /// <summary>
    /// Same as SubirIconoPopup, but for the launcher image. The uploaded Nombre goes into
    /// UrlImagenLauncher.
    /// </summary>
    private async void SubirImagenPopup()
    {
        try
        {
            var portadas = await CreateServerAPI.ObtenerImagenesServidorAsync();

            var popup = new SubirAssetPopup(
                ServerUploadType.LauncherImage,
                CreateServerAPI,
                this.XamlRoot);

            var result = await popup.ShowAsync();

            if (result == ContentDialogResult.Primary &&
                popup.AssetSubido != null)
            {
                NuevoServidor.UrlImagenLauncher =
                    popup.AssetSubido.Nombre;
            }
        }
        catch (Exception ex)
        {
            await MostrarErrorAsync(ex.Message);
        }

        ValidarPreparacionServidor();
    }





    /// <summary>
    /// Returns early when the same reference is assigned again, so reselecting a server does not
    /// reload its file tree. Setting null updates the binding without loading anything.
    /// </summary>
    public ServidorResumenDto ServidorSeleccionado
    {
        get => _servidorSeleccionado;
        set
        {
            if (_servidorSeleccionado == value)
                return;

            _servidorSeleccionado = value;
            OnPropertyChanged(nameof(ServidorSeleccionado));

            if (value != null)
                OnServidorSeleccionado(value);
        }
    }

    /// <summary>
    /// Raises a change for RutaArchivoSeleccionado as well, so bindings on the path re-read it. The
    /// path itself is only assigned by the tree handlers.
    /// </summary>
    public FileTreeNodeDto? ArchivoSeleccionado
    {
        get => _archivoSeleccionado;
        set
        {
            _archivoSeleccionado = value;
            OnPropertyChanged(nameof(ArchivoSeleccionado));
            OnPropertyChanged(nameof(RutaArchivoSeleccionado));
        }
    }

    /// <summary>
    /// async void bridge so the synchronous property setter can start the tree load without
    /// awaiting it. Errors are handled inside CargarFilesystemAsync.
    /// </summary>
    private async void OnServidorSeleccionado(ServidorResumenDto servidor)
    {

    await CargarFilesystemAsync(servidor);
    }

    private void CargarTreeView(FileTreeNodeDto root)
    {
        FilesystemTreeView.RootNodes.Clear();

        TreeViewNode rootNode = CrearNodo(root);
        FilesystemTreeView.RootNodes.Add(rootNode);
    }
    /// <summary>
    /// Recursively turns the DTO tree into TreeViewNodes, all collapsed. Each node keeps its DTO as
    /// Content so the tree handlers can cast it back. It requires Children to be non-null at every
    /// level, which NormalizarNodo ensures.
    /// </summary>
    private TreeViewNode CrearNodo(FileTreeNodeDto dto)
    {
        TreeViewNode node = new TreeViewNode
        {
            Content = dto,
            IsExpanded = false
        };

        foreach (FileTreeNodeDto child in dto.Children)
            node.Children.Add(CrearNodo(child));

        return node;
    }

    /// <summary>
    /// Asks the API for the file tree by the server's nombre, deserializes the JSON with
    /// Newtonsoft, and replaces the tree's roots. A null deserialization result leaves the current
    /// tree untouched, while an exception clears it and shows an error.
    /// </summary>
    private async Task CargarFilesystemAsync(ServidorResumenDto servidor)
    {
        try
        {
            string json =
                await CreateServerAPI.ObtenerFilesystemAsync(servidor.nombre);

            var root = Newtonsoft.Json.JsonConvert.DeserializeObject<FileTreeNodeDto>(json);

            if (root != null)
            {
                // Must run before Dump and CrearNodo, because both loop over Children and JSON
                // with missing or null children would leave that property null.
                NormalizarNodo(root);

                Dump(root);

                FilesystemTreeView.RootNodes.Clear();
                FilesystemTreeView.RootNodes.Add(CrearNodo(root));
            }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine(ex);
            FilesystemTreeView.RootNodes.Clear();
            await MostrarErrorAsync($"No se pudo cargar el sistema de archivos:\n{ex.Message}");
        }
    }

    /// <summary>
    /// Writes the tree to the debug output, indenting two spaces per level. For example, a file at
    /// depth 2 is prefixed with four spaces.
    /// </summary>
    private void Dump(FileTreeNodeDto n, int nivel = 0)
    {
        System.Diagnostics.Debug.WriteLine(
            $"{new string(' ', nivel * 2)}- Name='{n.Name}', Dir={n.IsDirectory}, CFG={n.EsConfigurable}");

        foreach (var c in n.Children)
            Dump(c, nivel + 1);
    }
    /// <summary>
    /// Replaces every null Children list with an empty one, recursively, so later traversals need
    /// no null checks.
    /// </summary>
    private void NormalizarNodo(FileTreeNodeDto nodo)
    {
        nodo.Children ??= new();

        foreach (var child in nodo.Children)
            NormalizarNodo(child);
    }

    private string _rutaArchivoSeleccionado = string.Empty;

    public string RutaArchivoSeleccionado
    {
        get => _rutaArchivoSeleccionado;
        set
        {
            _rutaArchivoSeleccionado = value;
            OnPropertyChanged(nameof(RutaArchivoSeleccionado));
        }
    }

    /// <summary>
    /// Sets the path to the node's raw FullPath, without the server's local folder.
    /// SelectionChanged assigns the combined local path instead.
    /// </summary>
    private void FilesystemTreeView_ItemInvoked(
        TreeView sender,
        TreeViewItemInvokedEventArgs args)
    {
        if (args.InvokedItem is TreeViewNode node &&
            node.Content is FileTreeNodeDto archivo)
        {
            RutaArchivoSeleccionado = archivo.FullPath;
        }
    }
    private void FilesystemTreeView_SelectionChanged(
        TreeView sender,
        TreeViewSelectionChangedEventArgs args)
    {
        if (args.AddedItems.Count == 0)
            return;

        if (args.AddedItems[0] is TreeViewNode node &&
            node.Content is FileTreeNodeDto archivo)
        {
            // Joins the server's local folder with the tree path converted to backslashes. For
            // example, localpath "C:\srv\ark" and FullPath "Saved/Game.ini" give
            // "C:\srv\ark\Saved\Game.ini".
            RutaArchivoSeleccionado = Path.Combine(_servidorSeleccionado.localpath, archivo.FullPath.Replace("/", @"\"));
            System.Diagnostics.Debug.WriteLine("RUTA SELECCIONADA: " + RutaArchivoSeleccionado);
        }
    }

    /// <summary>
    /// Builds the context menu fresh on each right-click. When a server is selected, it adds an
    /// activate or deactivate item chosen by operativo. For files only, it also adds the config
    /// toggle and the log item. Directories and blank areas show the menu only if the server item
    /// was added.
    /// </summary>
    private void FilesystemTreeView_RightTapped(object sender,
        Microsoft.UI.Xaml.Input.RightTappedRoutedEventArgs e)
    {
        if (e.OriginalSource is not FrameworkElement element)
            return;

        // The tapped element's DataContext is expected to be the TreeViewNode. Anything else
        // leaves archivo null and gives the directory-style menu.
        var node = element.DataContext as TreeViewNode;
        var archivo = node?.Content as FileTreeNodeDto;

        var menu = new MenuFlyout();

        if (_servidorSeleccionado != null)
        {
            // Only operativo == 1 counts as active. Any other value offers "Activar servidor".
            if (_servidorSeleccionado.operativo == 1)
            {
                var desactivarItem =
                    new MenuFlyoutItem
                    {
                        Text = "Desactivar servidor",
                        Icon = new FontIcon { Glyph = "\uE71A" }
                    };

                desactivarItem.Click += async (_, __) =>
                {
                    await DesactivarServidorAsync();
                };

                menu.Items.Add(desactivarItem);
            }
            else
            {
                var activarItem =
                    new MenuFlyoutItem
                    {
                        Text = "Activar servidor",
                        Icon = new FontIcon { Glyph = "\uE768" }
                    };

                activarItem.Click += async (_, __) =>
                {
                    await ActivarServidorAsync();
                };

                menu.Items.Add(activarItem);
            }

            menu.Items.Add(
                new MenuFlyoutSeparator());
        }

        // =========================================
        // DIRECTORIO
        // =========================================

        if (archivo == null)
        {
            if (menu.Items.Count > 0)
            {
                menu.ShowAt(element, e.GetPosition(element));
                e.Handled = true;
            }

            return;
        }

        if (archivo.IsDirectory)
        {
            if (menu.Items.Count > 0)
            {
                menu.ShowAt(element, e.GetPosition(element));
                e.Handled = true;
            }

            return;
        }

        // Written to the field directly, bypassing the ArchivoSeleccionado property's
        // notifications. The menu actions below read this field and RutaArchivoSeleccionado, so
        // both must be set before the menu opens.
        _archivoSeleccionado = archivo;

        // Recomputed here because a right-click does not go through SelectionChanged, so the path
        // would otherwise still belong to an earlier file.
        if (_servidorSeleccionado != null)
            RutaArchivoSeleccionado = Path.Combine(_servidorSeleccionado.localpath, archivo.FullPath.Replace("/", @"\"));

        // =========================================
        // CONFIGURABLE
        // =========================================

        if (!archivo.EsConfigurable)
        {
            var añadirConfig =
                new MenuFlyoutItem
                {
                    Text = "Añadir como archivo de configuración",
                    Icon = new FontIcon { Glyph = "\uE710" }
                };

            añadirConfig.Click += async (_, __) =>
            {
                await AñadirArchivoConfigAsync();
            };

            menu.Items.Add(añadirConfig);
        }
        else
        {
            var quitarConfig =
                new MenuFlyoutItem
                {
                    Text = "Quitar archivo de configuración",
                    Icon = new FontIcon { Glyph = "\uE711" }
                };

            quitarConfig.Click += async (_, __) =>
            {
                await QuitarArchivoConfigAsync();
            };

            menu.Items.Add(quitarConfig);
        }

        menu.Items.Add(
            new MenuFlyoutSeparator());

        // =========================================
        // LOG
        // =========================================

         var marcarLog =
             new MenuFlyoutItem
             {
                 Text = "Marcar como archivo de log",
                 Icon = new FontIcon { Glyph = "\uE9D5" }
             };

         marcarLog.Click += async (_, __) =>
         {
             await AñadirArchivoLogAsync();
         };

         menu.Items.Add(marcarLog);

        menu.ShowAt(element, e.GetPosition(element));
        e.Handled = true;
    }

    /// <summary>
    /// The local operativo flag changes only after the API call succeeds. The next menu then offers
    /// the opposite action, and a failed call leaves the flag and menu unchanged.
    /// </summary>
    private async Task ActivarServidorAsync()
    {

        if (_servidorSeleccionado == null)
            return;

        try
        {
            await CreateServerAPI.ActivarServidorAsync(_servidorSeleccionado.id);
        }
        catch (Exception ex)
        {
            await MostrarErrorAsync(ex.Message);
            return;
        }

        _servidorSeleccionado.operativo = 1;

    }

    /// <summary>
    /// Mirror of ActivarServidorAsync: on success operativo becomes 0, so the next right-click
    /// offers "Activar servidor".
    /// </summary>
    private async Task DesactivarServidorAsync()
    {

        if (_servidorSeleccionado == null)
            return;

        try
        {
            await CreateServerAPI.DesactivarServidorAsync(_servidorSeleccionado.id);
        }
        catch (Exception ex)
        {
            await MostrarErrorAsync(ex.Message);
            return;
        }

        _servidorSeleccionado.operativo = 0;

    }

    /// <summary>
    /// Registers the right-clicked file as a configuration file. The payload carries the server id,
    /// the file name as title, the full local path, a "text" editor type and isstrong set to true.
    /// EsConfigurable is set only after success, so the next menu shows the remove option.
    /// </summary>
    private async Task AñadirArchivoConfigAsync()
    {

        if (_servidorSeleccionado == null)
            return;

        if (string.IsNullOrEmpty(RutaArchivoSeleccionado))
            return;

        var payload = new
        {
            server = _servidorSeleccionado.id,
            title = _archivoSeleccionado.Name,
            path = RutaArchivoSeleccionado,
            editorType = "text",
            isstrong = true,
            description = ""
        };

        try
        {
            await CreateServerAPI
                .AñadirArchivoConfigAsync(_servidorSeleccionado.id, payload);
        }
        catch (Exception ex)
        {
            await MostrarErrorAsync(ex.Message);
            return;
        }

        _archivoSeleccionado.EsConfigurable = true;

    }

    /// <summary>
    /// Removes the config registration by server id and local path. On success it clears
    /// EsConfigurable, so the menu switches back to the add option.
    /// </summary>
    private async Task QuitarArchivoConfigAsync()
    {

        if (_servidorSeleccionado == null)
            return;

        if (string.IsNullOrEmpty(RutaArchivoSeleccionado))
            return;


        try
        {
            await CreateServerAPI.QuitarArchivoConfigAsync(
                _servidorSeleccionado.id,
                RutaArchivoSeleccionado);
        }
        catch (Exception ex)
        {
            await MostrarErrorAsync(ex.Message);
            return;
        }

        _archivoSeleccionado.EsConfigurable = false;

    }

    /// <summary>
    /// Sends the selected path as the server's log path. Unlike the config actions, no local flag
    /// records the change, so the log menu item looks the same every time.
    /// </summary>
    private async Task AñadirArchivoLogAsync()
    {

        if (_servidorSeleccionado == null)
            return;

        // Uses IsNullOrWhiteSpace where the config methods use IsNullOrEmpty, so a whitespace-only
        // path is also skipped here.
        if (string.IsNullOrWhiteSpace(RutaArchivoSeleccionado))
            return;

        try
        {
            await CreateServerAPI.ActualizarRutaLogAsync(_servidorSeleccionado.id,RutaArchivoSeleccionado);
        }
        catch (Exception ex)
        {
            await MostrarErrorAsync(ex.Message);
        }

    }
}
