/*
 * Drives a ROM catalogue page: it asks the ROM server for the console list, shows it both as a hub
 * of buttons and as a combo box, then loads, retitles and filters the chosen console's games. A
 * chosen game becomes a query-string URL for a web emulator shown in an embedded WebView2, which
 * can be hidden again or handed to a fullscreen window on the monitor picked from the list of
 * display areas. Every load goes through SetLoading, whose _isLoading flag, together with
 * _isSelectingSystem, keeps overlapping selections from starting a second load. On Loaded the
 * WebView2 is readied first, then the monitor list is filled, then the consoles are fetched.
 */
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.Web.WebView2.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using LandaBex.Models;
using LandaBex.Models.Emulator;
using LandaBex.Services.Emulator;
using WinIU3_Dalletro_Launcher.Services.Api;
using WinIU3_Dalletro_Launcher.Services.Info;

namespace LandaBex.Views.Panels;

public sealed partial class EmulatorPanel : Page
{
    /// <summary>
    /// What the games grid shows: the filtered view of _allRoms, rebuilt by AplicarFiltroRoms.
    /// </summary>
    private readonly ObservableCollection<EmulatorRomItem> _roms = new();
    /// <summary>
    /// Every ROM of the current console, kept so a search can be widened again without refetching.
    /// </summary>
    private readonly List<EmulatorRomItem> _allRoms = new();
    /// <summary>
    /// One collection feeds both the console combo box and the hub grid, so both always list the
    /// same items.
    /// </summary>
    private readonly ObservableCollection<EmulatorSystemItem> _systems = new();
    /// <summary>
    /// Lines of controller help for the selected console, refilled in place by
    /// CargarAyudaControles.
    /// </summary>
    private readonly ObservableCollection<EmulatorControlBinding> _systemControls = new();

    private readonly RomsApiClient _romsApi;
    /// <summary>
    /// True while a console or ROM load runs and set only through SetLoading; while it is set, the
    /// combo box, hub and reload button ignore new requests.
    /// </summary>
    private bool _isLoading;
    /// <summary>
    /// Set only while SeleccionarSistemaAsync writes CB_Sistemas.SelectedItem itself, so the
    /// SelectionChanged that write raises does not load the same console a second time.
    /// </summary>
    private bool _isSelectingSystem;

    public EmulatorPanel()
    {
        InitializeComponent();

        _romsApi = new RomsApiClient(new HttpClient());

        // Collections are bound once here and later changed in place, never replaced, so the grids
        // and lists update through their change notifications.
        GV_Roms.ItemsSource = _roms;
        CB_Sistemas.ItemsSource = _systems;
        GV_SystemHub.ItemsSource = _systems;
        IC_SystemControls.ItemsSource = _systemControls;
        LimpiarAyudaControles("Selecciona una consola");

        Loaded += EmulatorPanel_Loaded;
    }

    /// <summary>
    /// The awaits keep the start-up order: WebView2 ready, monitors listed, then consoles fetched,
    /// which also blanks the emulator through OcultarEmuladorAsync.
    /// </summary>
    private async void EmulatorPanel_Loaded(object sender, RoutedEventArgs e)
    {
        await InicializarWebViewAsync();
        CargarPantallasDisponibles();
        await CargarSistemasAsync();
    }

    private void CargarPantallasDisponibles()
    {
        IReadOnlyList<DisplayArea> displays = DisplayArea.FindAll();
        CB_EmulatorScreens.Items.Clear();

        for (int i = 0; i < displays.Count; i++)
        {
            DisplayArea display = displays[i];
            // Labels use the one-based position and the outer bounds, e.g. the first area at 1920
            // by 1080 becomes "Pantalla 1 (1920x1080)"; the combo index matches the index in
            // DisplayArea.FindAll, which BTN_Fullscreen_Click passes on.
            string screenLabel = $"Pantalla {i + 1} ({display.OuterBounds.Width}x{display.OuterBounds.Height})";
            CB_EmulatorScreens.Items.Add(screenLabel);
        }

        // With no display area nothing is selected and SelectedIndex stays -1.
        if (displays.Count > 0)
        {
            CB_EmulatorScreens.SelectedIndex = 0;
        }
    }

    /// <summary>
    /// Lookup is case-insensitive on the trimmed key: " snes " gives "Super Nintendo", an unknown
    /// key such as "3do" falls back to upper case, "3DO", and blank input gives "Desconocido".
    /// </summary>
    private static string GetSystemDisplayName(string system)
    {
        if (string.IsNullOrWhiteSpace(system))
        {
            return "Desconocido";
        }

        string normalized = system.Trim();
        return SystemDisplayNames.TryGetValue(normalized, out string? displayName)
            ? displayName
            : normalized.ToUpperInvariant();
    }

    private static string GetSystemImagePath(string system)
    {
        if (string.IsNullOrWhiteSpace(system))
        {
            return DefaultControllerImageUri.ToString();
        }

        EmulatorControlProfile profile = EmulatorControlProfiles.GetOrDefault(system);
        // The profile image is used only when it is set and its path does not contain
        // "generic.png" in any case; otherwise, as for a blank system, the hub shows the default
        // arcade image.
        if (!string.IsNullOrWhiteSpace(profile.ImagePath) &&
            !profile.ImagePath.Contains("generic.png", StringComparison.OrdinalIgnoreCase))
        {
            return profile.ImagePath;
        }

        return DefaultControllerImageUri.ToString();
    }

    private void BTN_Fullscreen_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // The selected monitor index is passed as it is; any exception from the move is
            // reported in TB_Info rather than escaping the click handler.
            FullScreenManager.Open(WV_Emulator, CB_EmulatorScreens.SelectedIndex);
        }
        catch (Exception ex)
        {
            TB_Info.Text = $"❌ Error al mover a fullscreen: {ex.Message}";
        }
    }

    private async Task CargarSistemasAsync()
    {
        try
        {
            // The loading flag is raised first so selection events fired below are ignored; the
            // emulator is blanked because the console list replaces whatever game view was shown.
            SetLoading(true, "Cargando consolas...");
            await OcultarEmuladorAsync();

            List<string> systems = await _romsApi.ObtenerSistemasAsync();

            _systems.Clear();

            // A null or empty reply leaves the hub empty and shows the empty panel.
            if (systems == null || systems.Count == 0)
            {
                _roms.Clear();
                PN_Empty.Visibility = Visibility.Visible;
                TB_Info.Text = "No se encontraron consolas.";
                TB_SubInfo.Text = "";
                LimpiarAyudaControles("Sin controles disponibles");
                return;
            }

            foreach (string system in systems)
            {
                // Each item keeps the raw server value for later requests and adds a display label
                // and hub image derived from it.
                _systems.Add(new EmulatorSystemItem
                {
                    Value = system,
                    Label = GetSystemDisplayName(system),
                    ImagePath = GetSystemImagePath(system)
                });
            }

            // Clearing the combo selection raises SelectionChanged, which
            // CB_Sistemas_SelectionChanged drops because _isLoading is still true; the previous
            // console's ROMs are discarded and the hub replaces the catalogue.
            CB_Sistemas.SelectedIndex = -1;
            _allRoms.Clear();
            _roms.Clear();
            GR_ArcadeHome.Visibility = Visibility.Visible;
            GR_Catalogo.Visibility = Visibility.Collapsed;
            PN_Empty.Visibility = Visibility.Collapsed;

            if (_systems.Count == 0)
            {
                LimpiarAyudaControles("Sin controles disponibles");
                return;
            }

            LimpiarAyudaControles("Selecciona una consola");
            TB_Info.Text = $"Hay {systems.Count} consolas disponibles.";
            TB_SubInfo.Text = "Selecciona una consola desde la pantalla principal.";
        }
        catch (Exception ex)
        {
            // Any failure lands here with its message in TB_Info; the finally block still clears
            // the loading state.
            _roms.Clear();
            PN_Empty.Visibility = Visibility.Visible;
            TB_Info.Text = "❌ Error al cargar consolas: " + ex.Message;
            TB_SubInfo.Text = "";
            LimpiarAyudaControles("Error al cargar controles");
        }
        finally
        {
            SetLoading(false);
        }
    }

    private async Task CargarRomsAsync(string system)
    {
        try
        {
            SetLoading(true, "Cargando juegos de " + system + "...");
            await OcultarEmuladorAsync();
            // The catalogue replaces the hub before the request, so the progress and any error
            // appear over it.
            GR_ArcadeHome.Visibility = Visibility.Collapsed;
            GR_Catalogo.Visibility = Visibility.Visible;

            List<EmulatorRomItem> roms = await _romsApi.ObtenerRomsPorSistemaAsync(system);

            // Only these three system values, compared case-insensitively, get their titles
            // rewritten through MameXmlHelper; other consoles keep the server's titles.
            if (roms != null &&
                (system.Equals("mame", StringComparison.OrdinalIgnoreCase) ||
                 system.Equals("mame2003", StringComparison.OrdinalIgnoreCase) ||
                 system.Equals("NEOGEO", StringComparison.OrdinalIgnoreCase)))
            {
                EmulatorRomItem? firstRom = roms.FirstOrDefault(x => !string.IsNullOrWhiteSpace(x.FileUrl));

                if (firstRom != null)
                {
                    // Awaited once, with the first ROM that has a URL, before any per-ROM title
                    // lookup below.
                    await MameXmlHelper.EnsureMame2003TitlesAsync(firstRom.FileUrl);

                    foreach (EmulatorRomItem rom in roms)
                    {
                        if (string.IsNullOrWhiteSpace(rom.FileUrl))
                        {
                            continue;
                        }

                        string tituloBonito = MameXmlHelper.GetMameTitleFromRomUrl(rom.FileUrl);

                        // A blank lookup result leaves the server title in place.
                        if (!string.IsNullOrWhiteSpace(tituloBonito))
                        {
                            rom.Title = tituloBonito;
                        }
                    }
                }
            }

            // Both lists are rebuilt from scratch, so a null reply just leaves an empty catalogue.
            _allRoms.Clear();
            _roms.Clear();

            if (roms != null)
            {
                foreach (EmulatorRomItem rom in roms)
                {
                    _allRoms.Add(rom);
                }
            }

            // The search text is not cleared on a console change, so it is applied straight to the
            // new list, and emptiness is judged after filtering.
            AplicarFiltroRoms();

            bool hasRoms = _roms.Count > 0;

            PN_Empty.Visibility = hasRoms ? Visibility.Collapsed : Visibility.Visible;
            GR_Catalogo.Visibility = Visibility.Visible;

            // With no search and 120 ROMs this reads "Se han cargado 120 juegos de snes."; with a
            // search matching 5 it reads "Mostrando 5 de 120 juegos de snes.".
            TB_Info.Text = string.IsNullOrWhiteSpace(TB_BuscarRom.Text)
                ? $"Se han cargado {_allRoms.Count} juegos de {system}."
                : $"Mostrando {_roms.Count} de {_allRoms.Count} juegos de {system}.";

            TB_SubInfo.Text = "Consola actual: " + system;
        }
        catch (Exception ex)
        {
            // Both lists are emptied so a later search cannot show ROMs from the previous console.
            _allRoms.Clear();
            _roms.Clear();
            PN_Empty.Visibility = Visibility.Visible;
            GR_Catalogo.Visibility = Visibility.Visible;
            TB_Info.Text = "❌ Error al cargar juegos: " + ex.Message;
            TB_SubInfo.Text = "";
        }
        finally
        {
            SetLoading(false);
        }
    }

    private async Task OcultarEmuladorAsync()
    {
        try
        {
            // A floating fullscreen window is closed first and given 150 ms before the page is
            // blanked, which stops the running game; navigation goes through CoreWebView2 when it
            // exists and through Source otherwise.
            if (FullScreenManager.FloatingWindow != null)
            {
                FullScreenManager.Close();
                await Task.Delay(150);
            }

            if (WV_Emulator.CoreWebView2 != null)
            {
                WV_Emulator.CoreWebView2.Navigate("about:blank");
            }
            else
            {
                WV_Emulator.Source = new Uri("about:blank");
            }
        }
        catch
        {
        }

        // Errors while closing or blanking are swallowed, so this visibility reset always runs and
        // the catalogue comes back.
        GR_Emulator.Visibility = Visibility.Collapsed;
        BR_EmulatorBar.Visibility = Visibility.Collapsed;
        GR_Catalogo.Visibility = Visibility.Visible;
    }

    private void TB_BuscarRom_TextChanged(object sender, TextChangedEventArgs e)
    {
        AplicarFiltroRoms();
    }

    private void AplicarFiltroRoms()
    {
        // The trimmed text is matched case-insensitively as a substring of Title, Description or
        // System, skipping blank fields: "mario" matches the title "Super Mario World". An empty
        // search copies every ROM.
        string filtro = TB_BuscarRom?.Text?.Trim() ?? string.Empty;

        _roms.Clear();

        IEnumerable<EmulatorRomItem> items = _allRoms;

        if (!string.IsNullOrWhiteSpace(filtro))
        {
            items = _allRoms.Where(r =>
                (!string.IsNullOrWhiteSpace(r.Title) &&
                 r.Title.Contains(filtro, StringComparison.OrdinalIgnoreCase)) ||
                (!string.IsNullOrWhiteSpace(r.Description) &&
                 r.Description.Contains(filtro, StringComparison.OrdinalIgnoreCase)) ||
                (!string.IsNullOrWhiteSpace(r.System) &&
                 r.System.Contains(filtro, StringComparison.OrdinalIgnoreCase)));
        }

        foreach (EmulatorRomItem item in items)
        {
            _roms.Add(item);
        }

        // The empty panel follows the filtered count, so a search with no hits shows it even while
        // ROMs are loaded.
        PN_Empty.Visibility = _roms.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
    }

    private async void CB_Sistemas_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Skips changes made by CargarSistemasAsync during a load and the write made by
        // SeleccionarSistemaAsync itself.
        if (_isLoading || _isSelectingSystem)
        {
            return;
        }

        if (CB_Sistemas.SelectedItem is not EmulatorSystemItem selectedSystem)
        {
            return;
        }

        await SeleccionarSistemaAsync(selectedSystem);
    }

    private async void SystemHub_Click(object sender, RoutedEventArgs e)
    {
        if (_isLoading)
        {
            return;
        }

        // The hub button's DataContext is the EmulatorSystemItem bound by its template.
        if (sender is Button { DataContext: EmulatorSystemItem selectedSystem })
        {
            await SeleccionarSistemaAsync(selectedSystem);
        }
    }

    private async Task SeleccionarSistemaAsync(EmulatorSystemItem selectedSystem)
    {
        if (string.IsNullOrWhiteSpace(selectedSystem.Value))
        {
            return;
        }

        // Reference comparison: the combo is written only when it shows another item, inside the
        // _isSelectingSystem guard, and the finally block resets the flag even if the write
        // throws.
        if (CB_Sistemas.SelectedItem != selectedSystem)
        {
            _isSelectingSystem = true;
            try
            {
                CB_Sistemas.SelectedItem = selectedSystem;
            }
            finally
            {
                _isSelectingSystem = false;
            }
        }

        // Controller help is filled before the ROM request, so it is shown even if loading the
        // games fails.
        CargarAyudaControles(selectedSystem.Value);
        await CargarRomsAsync(selectedSystem.Value);
    }

    private async void BTN_Recargar_Click(object sender, RoutedEventArgs e)
    {
        if (_isLoading)
        {
            return;
        }

        // Reload refetches the selected console's ROMs; with no console selected it reloads the
        // console list instead.
        if (CB_Sistemas.SelectedItem is EmulatorSystemItem selectedSystem &&
            !string.IsNullOrWhiteSpace(selectedSystem.Value))
        {
            await CargarRomsAsync(selectedSystem.Value);
            return;
        }

        await CargarSistemasAsync();
    }

    private async void BTN_CerrarEmulador_Click(object sender, RoutedEventArgs e)
    {
        await OcultarEmuladorAsync();
    }

    private async void BTN_Jugar_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            if (sender is not Button { DataContext: EmulatorRomItem rom })
            {
                return;
            }

            // ROMs without a URL or system are ignored without a message.
            if (string.IsNullOrWhiteSpace(rom.FileUrl) || string.IsNullOrWhiteSpace(rom.System))
            {
                return;
            }

            string core = ResolveCore(rom.System);
            // A blank title becomes "Juego"; the identity is the session gamertag or a fixed name.
            string title = string.IsNullOrWhiteSpace(rom.Title) ? "Juego" : rom.Title.Trim();
            string identity = GetLauncherIdentity();

            // Each value goes through Uri.EscapeDataString, so a title such as "Tom & Jerry"
            // becomes "Tom%20%26%20Jerry" and cannot split the query; imageUrl is appended only
            // when the ROM has one.
            string emulatorUrl =
                "https://arcade.example/" +
                "?romUrl=" + Uri.EscapeDataString(rom.FileUrl) +
                "&core=" + Uri.EscapeDataString(core) +
                "&gameTitle=" + Uri.EscapeDataString(title) +
                "&emuIdentity=" + Uri.EscapeDataString(identity);

            if (!string.IsNullOrWhiteSpace(rom.ImageUrl))
            {
                emulatorUrl += "&imageUrl=" + Uri.EscapeDataString(rom.ImageUrl);
            }

            await MostrarEmuladorAsync(emulatorUrl, title);
        }
        catch (Exception ex)
        {
            TB_Info.Text = "❌ Error al abrir el juego: " + ex.Message;
        }
    }

    private void CargarAyudaControles(string system)
    {
        // Shows the profile's name and image, then copies its bindings in order, skipping null
        // entries; a null binding list leaves the help empty.
        EmulatorControlProfile profile = EmulatorControlProfiles.GetOrDefault(system);

        TB_ControllerProfileName.Text = profile.DisplayName;
        CargarImagenMando(profile.ImagePath);

        _systemControls.Clear();
        if (profile.Bindings == null)
        {
            return;
        }

        foreach (EmulatorControlBinding binding in profile.Bindings)
        {
            if (binding == null)
            {
                continue;
            }

            _systemControls.Add(binding);
        }
    }

    /// <summary>
    /// Resets the help panel to a bare title, no bindings and the default image.
    /// </summary>
    private void LimpiarAyudaControles(string titulo)
    {
        TB_ControllerProfileName.Text = titulo;
        _systemControls.Clear();
        CargarImagenMando(null);
    }

    /// <summary>
    /// Blank paths, and paths that new Uri rejects such as relative ones, fall back to the default
    /// image; failures while the image itself loads are handled by
    /// SystemControllerImage_ImageFailed.
    /// </summary>
    private void CargarImagenMando(string? imagePath)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(imagePath))
            {
                IMG_SystemController.Source = new BitmapImage(DefaultControllerImageUri);
                return;
            }

            IMG_SystemController.Source = new BitmapImage(new Uri(imagePath));
        }
        catch
        {
            IMG_SystemController.Source = new BitmapImage(DefaultControllerImageUri);
        }
    }

    private void SystemControllerImage_ImageFailed(object sender, ExceptionRoutedEventArgs e)
    {
        if (sender is Microsoft.UI.Xaml.Controls.Image image)
        {
            image.Source = new BitmapImage(DefaultControllerImageUri);
        }
    }

    private async Task MostrarEmuladorAsync(string url, string title)
    {
        try
        {
            // Readying WebView2 also resets it to about:blank before the game URL is loaded;
            // errors in any step are reported in TB_Info.
            await InicializarWebViewAsync();

            TB_EmulatorTitle.Text = title;

            GR_Catalogo.Visibility = Visibility.Collapsed;
            GR_Emulator.Visibility = Visibility.Visible;
            BR_EmulatorBar.Visibility = Visibility.Visible;

            if (WV_Emulator.CoreWebView2 != null)
            {
                WV_Emulator.CoreWebView2.Navigate(url);
            }
            else
            {
                WV_Emulator.Source = new Uri(url);
            }

            TB_Info.Text = "Ejecutando " + title + "...";
            TB_SubInfo.Text = "El emulador se está mostrando dentro del launcher.";
        }
        catch (Exception ex)
        {
            TB_Info.Text = "❌ Error al cargar el emulador: " + ex.Message;
        }
    }

    /// <summary>
    /// Called on Loaded and before each game, and every call ends by setting Source to about:blank;
    /// failures are shown in TB_Info and not rethrown, so callers carry on.
    /// </summary>
    private async Task InicializarWebViewAsync()
    {
        try
        {
            await WV_Emulator.EnsureCoreWebView2Async();
            WV_Emulator.Source = new Uri("about:blank");
        }
        catch (Exception ex)
        {
            TB_Info.Text = "❌ Error al inicializar WebView2: " + ex.Message;
        }
    }

    /// <summary>
    /// Case-insensitive lookup of the trimmed system: "SegaMD" gives "segaMD", "mame" gives
    /// "mame2003", a value with no entry such as "vb" passes through unchanged, and a blank one
    /// gives "nes".
    /// </summary>
    private static string ResolveCore(string system)
    {
        if (string.IsNullOrWhiteSpace(system))
        {
            return "nes";
        }

        string normalized = system.Trim();

        return CoreMap.TryGetValue(normalized, out string? core)
            ? core
            : normalized;
    }

    /// <summary>
    /// Any exception while reading the session is swallowed and the fixed name is used.
    /// </summary>
    private static string GetLauncherIdentity()
    {
        try
        {
            if (!string.IsNullOrWhiteSpace(Session.Usuario?.Gamertag))
            {
                return Session.Usuario.Gamertag;
            }
        }
        catch
        {
        }

        return "InutilLauncher";
    }

    /// <summary>
    /// A null or blank message leaves TB_Info as it is, which is how SetLoading(false) keeps the
    /// final status text.
    /// </summary>
    private void SetLoading(bool loading, string message = null)
    {
        _isLoading = loading;
        PR_Loading.IsActive = loading;
        BTN_Recargar.IsEnabled = !loading;
        CB_Sistemas.IsEnabled = !loading;
        GR_ArcadeHome.IsHitTestVisible = !loading;

        if (!string.IsNullOrWhiteSpace(message))
        {
            TB_Info.Text = message;
        }
    }

    private void GameImage_ImageFailed(object sender, ExceptionRoutedEventArgs e)
    {
        if (sender is Microsoft.UI.Xaml.Controls.Image image)
        {
            // A game cover that fails to load falls back to the app's store logo, while hub and
            // help images fall back to the default controller image.
            image.Source = new BitmapImage(new Uri("ms-appx:///Assets/StoreLogo.png"));
        }
    }

    private void SystemHubImage_ImageFailed(object sender, ExceptionRoutedEventArgs e)
    {
        if (sender is Microsoft.UI.Xaml.Controls.Image image)
        {
            image.Source = new BitmapImage(DefaultControllerImageUri);
        }
    }

    /// <summary>
    /// Fallback image shared by the hub, the help panel and the image-failure handlers.
    /// </summary>
    private static readonly Uri DefaultControllerImageUri = new("ms-appx:///Assets/arcade.png");

    /// <summary>
    /// Maps server system values, ignoring case, to the core value sent in the emulator URL; values
    /// missing here are sent unchanged.
    /// </summary>
    private static readonly Dictionary<string, string> CoreMap = new(StringComparer.OrdinalIgnoreCase)
    {
        { "nes", "nes" },
        { "snes", "snes" },
        { "gb", "gb" },
        { "gbc", "gbc" },
        { "gba", "gba" },
        { "n64", "n64" },
        { "nds", "nds" },
        { "psx", "psx" },
        { "psp", "psp" },
        { "segamd", "segaMD" },
        { "segacd", "segaCD" },
        { "sega32x", "sega32x" },
        { "segams", "segaMS" },
        { "segagg", "segaGG" },
        { "neogeo", "neogeo" },
        { "segasaturn", "segaSaturn" },
        { "arcade", "arcade" },
        { "mame", "mame2003" },
        { "mame2003", "mame2003" }
    };

    /// <summary>
    /// Labels for the combo box and hub, keyed case-insensitively by server system value; several
    /// aliases share one label, such as "psx" and "ps1".
    /// </summary>
    private static readonly Dictionary<string, string> SystemDisplayNames = new(StringComparer.OrdinalIgnoreCase)
    {
        { "nes", "NES" },
        { "snes", "Super Nintendo" },
        { "gb", "Game Boy" },
        { "gbc", "Game Boy Color" },
        { "gba", "Game Boy Advance" },
        { "n64", "Nintendo 64" },
        { "nds", "Nintendo DS" },
        { "vb", "Virtual Boy" },
        { "psx", "PlayStation" },
        { "ps1", "PlayStation" },
        { "psp", "PSP" },
        { "segamd", "Sega Mega Drive" },
        { "megadrive", "Sega Mega Drive" },
        { "genesis", "Sega Genesis" },
        { "segacd", "Sega CD" },
        { "megacd", "Mega-CD" },
        { "sega32x", "Sega 32X" },
        { "segams", "Sega Master System" },
        { "segagg", "Sega Game Gear" },
        { "segasaturn", "Sega Saturn" },
        { "arcade", "Arcade" },
        { "mame", "MAME" },
        { "mame2003", "MAME 2003" },
        { "atari2600", "Atari 2600" },
        { "a5200", "Atari 5200" },
        { "atari5200", "Atari 5200" },
        { "atari7800", "Atari 7800" },
        { "lynx", "Atari Lynx" },
        { "jaguar", "Atari Jaguar" },
        { "c64", "Commodore 64" },
        { "c128", "Commodore 128" },
        { "amiga", "Amiga" },
        { "vic20", "VIC-20" },
        { "plus4", "Commodore Plus/4" },
        { "pet", "Commodore PET" },
        { "coleco", "ColecoVision" },
        { "colecovision", "ColecoVision" }
    };
}
