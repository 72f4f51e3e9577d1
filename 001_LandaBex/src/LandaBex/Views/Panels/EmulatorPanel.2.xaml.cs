/*
 * Presents a catalog of ROMs grouped by console, lets the user filter it and plays a chosen game
 * in an embedded WebView2 or a floating fullscreen window on a chosen display. On load the page
 * prepares the WebView, lists the displays and asks the ROM API for the consoles, then loads the
 * controller help and the ROMs of the first one. The unfiltered ROM list is kept apart from the
 * bound collection, so each search rebuilds the visible grid from it. The `_isLoading` flag, set
 * through SetLoading, keeps the console selector and reload button from starting a second load
 * while one runs. Every load first hides the emulator, so the catalog and the running game are
 * never shown together.
 */
using LandaBex.Helpers.Dialogs;
using LandaBex.Models;
using LandaBex.Models.Emulator;
using LandaBex.Services.Emulator;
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
using WinIU3_Dalletro_Launcher.Services;
using WinIU3_Dalletro_Launcher.Services.Api;
using WinIU3_Dalletro_Launcher.Services.Info;
using Windows.Graphics;

namespace LandaBex.Views.Panels
{
    public sealed partial class EmulatorPanel : Page
    {
        /// <summary>
        /// Bound to the grid; holds only the ROMs that pass the current search text, rebuilt from
        /// `_allRoms` by AplicarFiltroRoms.
        /// </summary>
        private readonly ObservableCollection<EmulatorRomItem> _roms = new();
        /// <summary>
        /// Every ROM returned for the current console, unfiltered; replaced on each CargarRomsAsync
        /// call.
        /// </summary>
        private readonly List<EmulatorRomItem> _allRoms = new();
        private readonly ObservableCollection<EmulatorSystemItem> _systems = new();
        private readonly ObservableCollection<EmulatorControlBinding> _systemControls = new();
        private readonly RomsApiClient _romsApi;

        /// <summary>
        /// True while a console or ROM load runs; the selector and reload handlers return early
        /// when it is set.
        /// </summary>
        private bool _isLoading;

        private static readonly Uri DefaultControllerImageUri = new("ms-appx:///Assets/arcade.png");

        /// <summary>
        /// Turns a console key from the API into the core name sent to the emulator page, ignoring
        /// case. Keys not listed are sent as they arrive, trimmed; for example "vb" has no entry
        /// and goes out as "vb", while " SegaMD " becomes "segaMD".
        /// </summary>
        private static readonly Dictionary<string, string> CoreMap = new(StringComparer.OrdinalIgnoreCase)
        {
            ["nes"] = "nes",
            ["snes"] = "snes",
            ["gb"] = "gb",
            ["gbc"] = "gbc",
            ["gba"] = "gba",
            ["n64"] = "n64",
            ["nds"] = "nds",

            ["psx"] = "psx",
            ["psp"] = "psp",

            ["segamd"] = "segaMD",
            ["segacd"] = "segaCD",
            ["sega32x"] = "sega32x",
            ["segams"] = "segaMS",
            ["segagg"] = "segaGG",
            ["segasaturn"] = "segaSaturn",

            ["arcade"] = "arcade",
            ["mame"] = "mame2003",
            ["mame2003"] = "mame2003"
        };

        /// <summary>
        /// Readable console names for the selector, ignoring case; several aliases share one name,
        /// such as "psx" and "ps1" both giving "PlayStation".
        /// </summary>
        private static readonly Dictionary<string, string> SystemDisplayNames = new(StringComparer.OrdinalIgnoreCase)
        {
            ["nes"] = "NES",
            ["snes"] = "Super Nintendo",
            ["gb"] = "Game Boy",
            ["gbc"] = "Game Boy Color",
            ["gba"] = "Game Boy Advance",
            ["n64"] = "Nintendo 64",
            ["nds"] = "Nintendo DS",
            ["vb"] = "Virtual Boy",

            ["psx"] = "PlayStation",
            ["ps1"] = "PlayStation",
            ["psp"] = "PSP",

            ["segamd"] = "Sega Mega Drive",
            ["megadrive"] = "Sega Mega Drive",
            ["genesis"] = "Sega Genesis",
            ["segacd"] = "Sega CD",
            ["megacd"] = "Mega-CD",
            ["sega32x"] = "Sega 32X",
            ["segams"] = "Sega Master System",
            ["segagg"] = "Sega Game Gear",
            ["segasaturn"] = "Sega Saturn",

            ["arcade"] = "Arcade",
            ["mame"] = "MAME",
            ["mame2003"] = "MAME 2003",

            ["atari2600"] = "Atari 2600",
            ["a5200"] = "Atari 5200",
            ["atari5200"] = "Atari 5200",
            ["atari7800"] = "Atari 7800",
            ["lynx"] = "Atari Lynx",
            ["jaguar"] = "Atari Jaguar",

            ["c64"] = "Commodore 64",
            ["c128"] = "Commodore 128",
            ["amiga"] = "Amiga",
            ["vic20"] = "VIC-20",
            ["plus4"] = "Commodore Plus/4",
            ["pet"] = "Commodore PET",

            ["coleco"] = "ColecoVision",
            ["colecovision"] = "ColecoVision"
        };

        public EmulatorPanel()
        {
            InitializeComponent();

            // The three ItemsSource bindings use observable collections, so later Clear and Add
            // calls on them update the grid, selector and controls list without rebinding.
            _romsApi = new RomsApiClient(new HttpClient());
            GV_Roms.ItemsSource = _roms;
            CB_Sistemas.ItemsSource = _systems;
            IC_SystemControls.ItemsSource = _systemControls;

            LimpiarAyudaControles("Selecciona una consola");


            // Loading waits for the Loaded event so that the WebView and the display list exist
            // before they are used.
            Loaded += EmulatorPanel_Loaded;
        }

        private async void EmulatorPanel_Loaded(object sender, RoutedEventArgs e)
        {
            // The WebView is prepared before the console list, whose load begins by blanking the
            // emulator.
            await InicializarWebViewAsync();
            CargarPantallasDisponibles();
            await CargarSistemasAsync();
        }


        private void CargarPantallasDisponibles()
        {
            // The combo box index matches the index in this list, and BTN_Fullscreen_Click passes
            // that index on to FullScreenManager; each entry reads like "Pantalla 1 (1920x1080)".
            var displayAreas = DisplayArea.FindAll();
            CB_EmulatorScreens.Items.Clear();

            for (int i = 0; i < displayAreas.Count; i++)
            {
                var display = displayAreas[i];
                string item = $"Pantalla {i + 1} ({display.OuterBounds.Width}x{display.OuterBounds.Height})";
                CB_EmulatorScreens.Items.Add(item);
            }

            if (displayAreas.Count > 0)
                CB_EmulatorScreens.SelectedIndex = 0;
        }
        /// <summary>
        /// Returns "Desconocido" for blank input, the mapped name when the trimmed key is known,
        /// and otherwise the key upper-cased, so "dreamcast" is shown as "DREAMCAST".
        /// </summary>
        private static string GetSystemDisplayName(string system)
        {
            if (string.IsNullOrWhiteSpace(system))
                return "Desconocido";

            var normalized = system.Trim();

            return SystemDisplayNames.TryGetValue(normalized, out var name)
                ? name
                : normalized.ToUpperInvariant();
        }
        private void BTN_Fullscreen_Click(object sender, RoutedEventArgs e)
        {
            // The selected screen index may be -1 when no display was found; any exception from
            // FullScreenManager is shown in the info line instead of being thrown.
            try
            {
                FullScreenManager.Open(
                    WV_Emulator,
                    CB_EmulatorScreens.SelectedIndex);
            }
            catch (Exception ex)
            {
                TB_Info.Text = "❌ Error al mover a fullscreen: " + ex.Message;
            }
        }

        private async Task InicializarWebViewAsync()
        {
            try
            {
                await WV_Emulator.EnsureCoreWebView2Async();
                // Leaves the view empty until a game is chosen; MostrarEmuladorAsync calls this
                // again before each game, so a failure here is only reported, not thrown.
                WV_Emulator.Source = new Uri("about:blank");
            }
            catch (Exception ex)
            {
                TB_Info.Text = "❌ Error al inicializar WebView2: " + ex.Message;
            }
        }

        private async Task CargarSistemasAsync()
        {
            try
            {
                // Setting the loading flag first matters: setting SelectedIndex below raises
                // SelectionChanged, whose handler sees `_isLoading` and returns, so the controls
                // and ROMs are loaded once, here.
                SetLoading(true, "Cargando consolas...");
                await OcultarEmuladorAsync();

                var systems = await _romsApi.ObtenerSistemasAsync();
                // The old consoles are cleared only after the API call returns, so a failed call
                // leaves the previous list in place.
                _systems.Clear();

                if (systems == null || systems.Count == 0)
                {
                    _roms.Clear();
                    PN_Empty.Visibility = Visibility.Visible;
                    TB_Info.Text = "No se encontraron consolas.";
                    TB_SubInfo.Text = "";

                    LimpiarAyudaControles("Sin controles disponibles");
                    return;
                }

                foreach (var system in systems)
                {
                    _systems.Add(new EmulatorSystemItem
                    {
                        Value = system,
                        Label = GetSystemDisplayName(system)
                    });
                }

                CB_Sistemas.SelectedIndex = 0;

                if (_systems.Count > 0)
                {
                    CargarAyudaControles(_systems[0].Value);
                    // CargarRomsAsync clears the loading state in its own finally, before this
                    // method's finally clears it again.
                    await CargarRomsAsync(_systems[0].Value);
                }
                else
                {
                    LimpiarAyudaControles("Sin controles disponibles");
                }
            }
            catch (Exception ex)
            {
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
                SetLoading(true, $"Cargando juegos de {system}...");
                await OcultarEmuladorAsync();

                // A null result is treated like an empty list: the grid empties and the empty
                // panel appears.
                var roms = await _romsApi.ObtenerRomsPorSistemaAsync(system);

                _allRoms.Clear();
                _roms.Clear();

                if (roms != null)
                {
                    foreach (var rom in roms)
                        _allRoms.Add(rom);
                }

                // The current search text is applied to the new list at once, so switching
                // consoles keeps the filter.
                AplicarFiltroRoms();

                bool hasRoms = _roms.Count > 0;

                PN_Empty.Visibility = hasRoms
                    ? Visibility.Collapsed
                    : Visibility.Visible;

                GR_Catalogo.Visibility = Visibility.Visible;

                // With a search active the line shows both counts, for example "Mostrando 3 de 40
                // juegos de snes." when 3 of 40 titles match.
                TB_Info.Text = string.IsNullOrWhiteSpace(TB_BuscarRom.Text)
                    ? $"Se han cargado {_allRoms.Count} juegos de {system}."
                    : $"Mostrando {_roms.Count} de {_allRoms.Count} juegos de {system}.";

                TB_SubInfo.Text = $"Consola actual: {system}";
            }
            catch (Exception ex)
            {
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
                // The floating fullscreen window is closed first, with a 150 ms pause, before the
                // WebView is navigated away.
                if (FullScreenManager.FloatingWindow != null)
                {
                    FullScreenManager.Close();
                    await Task.Delay(150);
                }

                if (WV_Emulator.CoreWebView2 != null)
                {
                    // Navigating to a blank page stops the running game; when the core is not
                    // ready, setting Source does the same.
                    WV_Emulator.CoreWebView2.Navigate("about:blank");
                }
                else
                {
                    WV_Emulator.Source = new Uri("about:blank");
                }
            }
            catch
            {
                // No tiramos el flujo por esto
            }

            // The panels are reset even if closing or navigating threw, since the catch above
            // ignores those errors.
            GR_Emulator.Visibility = Visibility.Collapsed;
            BR_EmulatorBar.Visibility = Visibility.Collapsed;
            GR_Catalogo.Visibility = Visibility.Visible;
        }

        private void TB_BuscarRom_TextChanged(object sender, TextChangedEventArgs e)
        {
            AplicarFiltroRoms();
        }

        /// <summary>
        /// Matches the trimmed search text, ignoring case, against the title, description or
        /// console of each ROM; "mario" keeps "Super Mario World" and also any ROM whose
        /// description mentions Mario. A blank filter keeps every ROM.
        /// </summary>
        private void AplicarFiltroRoms()
        {
            string filtro = TB_BuscarRom?.Text?.Trim() ?? string.Empty;

            _roms.Clear();

            IEnumerable<EmulatorRomItem> resultado = _allRoms;

            if (!string.IsNullOrWhiteSpace(filtro))
            {
                resultado = _allRoms.Where(r =>
                    (!string.IsNullOrWhiteSpace(r.Title) &&
                     r.Title.Contains(filtro, StringComparison.OrdinalIgnoreCase))
                    || (!string.IsNullOrWhiteSpace(r.Description) &&
                        r.Description.Contains(filtro, StringComparison.OrdinalIgnoreCase))
                    || (!string.IsNullOrWhiteSpace(r.System) &&
                        r.System.Contains(filtro, StringComparison.OrdinalIgnoreCase)));
            }

            foreach (var rom in resultado)
                _roms.Add(rom);

            PN_Empty.Visibility = _roms.Count > 0
                ? Visibility.Collapsed
                : Visibility.Visible;
        }

        /// <summary>
        /// Ignored during a load and when the item has no console value; otherwise the controller
        /// help is switched before the ROMs are fetched.
        /// </summary>
        private async void CB_Sistemas_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isLoading) return;
            if (CB_Sistemas.SelectedItem is not EmulatorSystemItem selectedSystem) return;
            if (string.IsNullOrWhiteSpace(selectedSystem.Value)) return;

            CargarAyudaControles(selectedSystem.Value);
            await CargarRomsAsync(selectedSystem.Value);
        }
        /// <summary>
        /// Reloads only the ROMs of the selected console when there is one, and falls back to
        /// reloading the whole console list otherwise.
        /// </summary>
        private async void BTN_Recargar_Click(object sender, RoutedEventArgs e)
        {
            if (_isLoading) return;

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
                // The button sits in the ROM item template, so its DataContext is the ROM; items
                // without a file URL or console are ignored silently.
                if (sender is not Button btn) return;
                if (btn.DataContext is not EmulatorRomItem rom) return;
                if (string.IsNullOrWhiteSpace(rom.FileUrl) || string.IsNullOrWhiteSpace(rom.System))
                    return;

                string core = ResolveCore(rom.System);
                string title = string.IsNullOrWhiteSpace(rom.Title) ? "Juego" : rom.Title.Trim();
                string identity = GetLauncherIdentity();
                // Each value is escaped with Uri.EscapeDataString so characters inside it cannot
                // split the query; a title "Sonic & Knuckles" is sent as "Sonic%20%26%20Knuckles".
                // The identity is the user's gamertag or a fixed fallback name.
                string emulatorUrl = "https://arcade.retro-host.example/?romUrl=" + Uri.EscapeDataString(rom.FileUrl) + "&core=" + Uri.EscapeDataString(core) + "&gameTitle=" + Uri.EscapeDataString(title) + "&emuIdentity=" + Uri.EscapeDataString(identity);
                // The image parameter is added only when the ROM has one.
                if (!string.IsNullOrWhiteSpace(rom.ImageUrl))
                    emulatorUrl += "&imageUrl=" + Uri.EscapeDataString(rom.ImageUrl);

                await MostrarEmuladorAsync(emulatorUrl, title);
            }
            catch (Exception ex)
            {
                TB_Info.Text = "❌ Error al abrir el juego: " + ex.Message;
            }
        }

        private void CargarAyudaControles(string system)
        {
            // The profile supplies the label, the controller image path and the list of bindings
            // shown in the help panel.
            EmulatorControlProfile profile = EmulatorControlProfiles.GetOrDefault(system);
            TB_ControllerProfileName.Text = profile.DisplayName;
            CargarImagenMando(profile.ImagePath);

            _systemControls.Clear();

            if (profile.Bindings == null)
                return;

            // Null entries in the bindings are skipped rather than added to the bound list.
            foreach (EmulatorControlBinding binding in profile.Bindings)
            {
                if (binding == null)
                    continue;

                _systemControls.Add(binding);
            }
        }
        private void LimpiarAyudaControles(string titulo)
        {
            TB_ControllerProfileName.Text = titulo;
            _systemControls.Clear();
            CargarImagenMando(null);
        }

        /// <summary>
        /// A blank path shows the default controller image; a path that the Uri constructor
        /// rejects, such as a relative one, throws and falls to the same default in the catch.
        /// </summary>
        private void CargarImagenMando(string imagePath)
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

        /// <summary>
        /// The catalog is hidden and the emulator panel and bar shown before navigation starts, so
        /// the game loads in view; any error only updates the info line.
        /// </summary>
        private async Task MostrarEmuladorAsync(string url, string title)
        {
            try
            {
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

                TB_Info.Text = $"Ejecutando {title}...";
                TB_SubInfo.Text = "El emulador se está mostrando dentro del launcher.";
            }
            catch (Exception ex)
            {
                TB_Info.Text = "❌ Error al cargar el emulador: " + ex.Message;
            }
        }

        /// <summary>
        /// Blank input falls back to the "nes" core; known keys are mapped by CoreMap and the rest
        /// pass through trimmed.
        /// </summary>
        private static string ResolveCore(string system)
        {
            if (string.IsNullOrWhiteSpace(system))
                return "nes";

            var normalized = system.Trim();

            return CoreMap.TryGetValue(normalized, out var core)
                ? core
                : normalized;
        }

        /// <summary>
        /// Errors raised while reading the session are swallowed, so a missing or failing session
        /// yields the fixed name below.
        /// </summary>
        private static string GetLauncherIdentity()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(Session.Usuario?.Gamertag))
                    return Session.Usuario.Gamertag;
            }
            catch
            {
            }

            return "BribedexLauncher";
        }

        /// <summary>
        /// The reload button and console selector are disabled while loading; the info text changes
        /// only when a non-blank message is given, so SetLoading(false) keeps the last status.
        /// </summary>
        private void SetLoading(bool loading, string? message = null)
        {
            _isLoading = loading;
            PR_Loading.IsActive = loading;
            BTN_Recargar.IsEnabled = !loading;
            CB_Sistemas.IsEnabled = !loading;

            if (!string.IsNullOrWhiteSpace(message))
                TB_Info.Text = message;
        }
        /// <summary>
        /// Replaces a ROM cover that failed to load with the store logo, for just that image.
        /// </summary>
        private void GameImage_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            if (sender is Image img)
            {
                img.Source = new BitmapImage(new Uri("ms-appx:///Assets/StoreLogo.png"));
            }
        }
        /// <summary>
        /// Falls back to the default controller image when the profile image cannot be loaded.
        /// </summary>
        private void SystemControllerImage_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            if (sender is Image img)
            {
                img.Source = new BitmapImage(DefaultControllerImageUri);
            }
        }
    }
}
