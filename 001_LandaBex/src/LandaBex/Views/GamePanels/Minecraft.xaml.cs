/*
 * Runs a launcher page with two tabs that share one ObservableCollection of MinecraftServerDto.
 * The server tab lets administrators create, install, validate, start, stop and delete servers
 * through MinecraftServerApiClient. The client tab installs and starts a NeoForge-based client for
 * each server, saving per-server launch options in a JSON file. A client action goes from a row
 * button through PrepareSelectedClientAsync, which installs the client, syncs its mods, starts the
 * server or launches the game, depending on what it finds. Skins are previewed on Win2D canvases,
 * applied to one active PNG and copied into each client folder for CustomSkinLoader. Two running
 * flags lock the UI during long work, and counters make stale async results return without effect.
 */
using CmlLib.Core;
using CmlLib.Core.Installer.NeoForge;
using LandaBex.Helpers;
using LandaBex.Services.Api;
using LandaBex.Views.Popups;
using Microsoft.Graphics.Canvas;
using Microsoft.Graphics.Canvas.UI.Xaml;
using Microsoft.Toolkit.Uwp.Notifications;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Runtime.Versioning;
using System.Text.Json;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using WinIU3_Dalletro_Launcher.Services.Info;
using WinRT.Interop;
using Button = Microsoft.UI.Xaml.Controls.Button;
using TextBlock = Microsoft.UI.Xaml.Controls.TextBlock;

namespace LandaBex.Views.GamePanels
{
    public sealed partial class Minecraft : Page
    {
        /// <summary>
        /// Server type picked with the three type buttons. Only "Vanilla", "NeoForge" and "Paper"
        /// are ever assigned. Creation, catalogue loading and the tutorial video all branch on
        /// these exact strings, so a new type needs a case in each of those places.
        /// </summary>
        private string _selectedServerType = "Vanilla";

        /// <summary>
        /// One API client for the page's whole lifetime. Server list, status, catalogue, mod and
        /// file download calls all go through it. A new ServerModSyncService is built around it for
        /// every mod check or sync.
        /// </summary>
        private readonly MinecraftServerApiClient _serverApi = new(new HttpClient());
        /// <summary>
        /// Item source of both ServersList and ClientServerCombo. RefreshServersAsync clears and
        /// refills it, so every refresh replaces the items in both lists and both selections must
        /// be restored by name afterwards.
        /// </summary>
        private readonly ObservableCollection<MinecraftServerDto> _minecraftServers = new();
        /// <summary>
        /// Names of NeoForge servers whose installed client mods differ from the server's, or whose
        /// check failed. Names compare case-insensitively, as they do everywhere else on this page.
        /// SetClientActionButton turns membership here into an "Actualizar" button, and
        /// PrepareSelectedClientAsync then syncs instead of launching.
        /// </summary>
        private readonly HashSet<string> _clientModsOutOfDate = new(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Names whose mod check is still running. While a name is present its row button reads
        /// "Comprobando…" and is disabled. The first pass of CheckClientInstallationsAndModsAsync
        /// adds entries, and each check removes its own entry when it ends.
        /// </summary>
        private readonly HashSet<string> _clientModsChecking = new(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Last mod-check error message for each server name. An entry has the same effect as an
        /// out-of-date flag: it forces a sync on the next press, and its text becomes the row
        /// button's tooltip.
        /// </summary>
        private readonly Dictionary<string, string> _clientModsCheckErrors = new(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// JSON file holding every ClientLaunchProfile, keyed by GetClientProfileKey. It is read
        /// once on Loaded and rewritten whole by each SaveClientProfileAsync call.
        /// </summary>
        private readonly string _clientProfilesPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            ".minecraft", "inutil-launcher", "client-profiles.json");
        /// <summary>
        /// The PNG the player actually uses. InstallCustomSkinLoaderAsync and BT_AplicarSkin_Click
        /// copy it into client folders. EnsureActiveSkinFileAsync creates it from the first gallery
        /// entry when it is missing.
        /// </summary>
        private readonly string _activeSkinPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            ".minecraft", "inutil-launcher", "skins", "active.png");
        /// <summary>
        /// Last PNG loaded from disk or applied. On Loaded it is shown again in the gallery canvas
        /// instead of a gallery image, so a custom skin survives between sessions.
        /// </summary>
        private readonly string _pendingSkinPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            ".minecraft", "inutil-launcher", "skins", "pending.png");
        /// <summary>
        /// Not readonly, because LoadClientProfilesAsync replaces the whole dictionary after
        /// reading the file.
        /// </summary>
        private Dictionary<string, ClientLaunchProfile> _clientProfiles = new(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Gallery URLs from CargarSkins. The previous and next buttons keep _indiceActual inside
        /// its range with modulo arithmetic.
        /// </summary>
        private readonly List<string> _skins = new();
        private int _indiceActual = 0;

        /// <summary>
        /// Fills the gallery here, before Loaded, so MostrarSkinActual and
        /// EnsureActiveSkinFileAsync can rely on it. Anything that needs the helper, the saved
        /// profiles or the API waits for Minecraft_Loaded.
        /// </summary>
        public Minecraft()
        {
            InitializeComponent();
            // Both lists bind to the same collection, so one refresh updates the server tab and
            // the client tab together.
            ServersList.ItemsSource = _minecraftServers;
            ClientServerCombo.ItemsSource = _minecraftServers;
            // Minecraft_Loaded sets this again, so a user who signed in after the page was built
            // is still shown.
            ClientPlayerGamertagText.Text = Session.Usuario?.Gamertag ?? "Usuario no identificado";
            CargarSkins();
            Loaded += Minecraft_Loaded;
            Unloaded += Minecraft_Unloaded;
        }

        // --- Server management ---
        private void VanillaTypeButton_Click(object sender, RoutedEventArgs e) =>
            SelectServerType("Vanilla");

        private void NeoForgeTypeButton_Click(object sender, RoutedEventArgs e) =>
            SelectServerType("NeoForge");

        private void PaperTypeButton_Click(object sender, RoutedEventArgs e) =>
            SelectServerType("Paper");

        /// <summary>
        /// Ignored while a server operation runs, so the form can't change under a create in
        /// progress. It resets the distribution picker and rewrites the labels for the new type. It
        /// then starts, without awaiting, the tutorial load and, for NeoForge or Paper, the
        /// catalogue query for the selected Minecraft version. Those tasks handle their own errors.
        /// </summary>
        private void SelectServerType(string type)
        {
            if (_serverOperationRunning)
                return;
            _selectedServerType = type;
            var normalBrush = new Microsoft.UI.Xaml.Media.SolidColorBrush(Microsoft.UI.Colors.DarkSlateGray);
            var selectedBrush = new Microsoft.UI.Xaml.Media.SolidColorBrush(Microsoft.UI.Colors.ForestGreen);
            VanillaTypeButton.Background = type == "Vanilla" ? selectedBrush : normalBrush;
            NeoForgeTypeButton.Background = type == "NeoForge" ? selectedBrush : normalBrush;
            PaperTypeButton.Background = type == "Paper" ? selectedBrush : normalBrush;
            // NeoForge and Paper need a second version pick (a NeoForge version or a Paper build).
            // Vanilla needs only the Minecraft version.
            bool usesDistribution = type is "NeoForge" or "Paper";
            NewServerTitle.Text = "Nuevo servidor " + type;
            DistributionVersionPanel.Visibility = usesDistribution ? Visibility.Visible : Visibility.Collapsed;
            DistributionVersionLabel.Text = type == "Paper" ? "Build estable de Paper" : "Versión de NeoForge";
            // Clearing the picker here keeps Create disabled for NeoForge and Paper until
            // RefreshNeoForgeVersionsAsync or RefreshPaperBuildsAsync fills it, so a build left
            // from another type can never be submitted.
            DistributionVersionCombo.IsEnabled = false;
            DistributionVersionCombo.ItemsSource = null;
            DistributionVersionCombo.SelectedIndex = -1;
            ServerTypeHelp.Text = type == "Vanilla"
                ? "Servidor original de Minecraft. Ya puedes instalarlo y gestionarlo."
                : type == "Paper"
                    ? "Servidor Paper optimizado. Elige un build estable para la versión de Minecraft seleccionada."
                    : usesDistribution
                        ? "Servidor modificado NeoForge. Elige una versión compatible con la versión de Minecraft seleccionada."
                        : "Servidor original de Minecraft.";
            ServerInstallInfo.Text = type == "Paper"
                ? "ServerAPI instala un build estable de Paper y su Java privado en la carpeta del servidor."
                : usesDistribution
                    ? "ServerAPI instala NeoForge y su Java privado dentro de la carpeta del servidor."
                    : "La instalación guarda los archivos del servidor y prepara Java en su propia carpeta.";
            CreateVanillaButton.Content = type switch
            {
                "Vanilla" => "Crear e instalar Vanilla",
                "NeoForge" => "Crear e instalar NeoForge",
                _ => "Crear e instalar Paper"
            };
            // Right after the reset above, no distribution entry can be selected. This expression
            // is therefore true only for Vanilla, and only for an admin when no server operation
            // runs. The other two types are enabled later by their catalogue load.
            CreateVanillaButton.IsEnabled = Session.EsAdmin && !_serverOperationRunning
                && (!usesDistribution || DistributionVersionCombo.SelectedItem is MinecraftVersionDto);
            // Fire-and-forget. LoadServerTutorialVideoAsync drops its own stale results through
            // _tutorialRequestId, so fast clicks end on the last type chosen.
            _ = LoadServerTutorialVideoAsync(type);
            if (type == "NeoForge")
                _ = RefreshNeoForgeVersionsAsync();
            else if (type == "Paper")
                _ = RefreshPaperBuildsAsync();
        }

        /// <summary>
        /// Only the distribution types depend on the Minecraft version, so only they reload a
        /// catalogue. Vanilla reads the selection when Create is pressed.
        /// </summary>
        private async void ServerVersionCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_selectedServerType == "NeoForge")
                await RefreshNeoForgeVersionsAsync();
            else if (_selectedServerType == "Paper")
                await RefreshPaperBuildsAsync();
        }

        /// <summary>
        /// For an admin, this re-enables Create when no operation runs, a Minecraft version is
        /// chosen and, for NeoForge or Paper, a distribution entry is selected. If the condition
        /// fails, it leaves the button unchanged.
        /// </summary>
        private void DistributionVersionCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_serverOperationRunning
                && (_selectedServerType == "Vanilla" || DistributionVersionCombo.SelectedItem is MinecraftVersionDto))
                CreateVanillaButton.IsEnabled = Session.EsAdmin && ServerVersionCombo.SelectedItem is MinecraftVersionDto;
        }

        /// <summary>
        /// Disables the picker and Create, queries the API for NeoForge versions of the selected
        /// Minecraft version, then fills the picker and preselects its first entry. With no
        /// Minecraft version selected, it only clears the list.
        /// </summary>
        private async Task RefreshNeoForgeVersionsAsync()
        {
            if (ServerVersionCombo.SelectedItem is not MinecraftVersionDto minecraftVersion)
            {
                DistributionVersionCombo.ItemsSource = null;
                return;
            }
            DistributionVersionCombo.IsEnabled = false;
            DistributionVersionCombo.PlaceholderText = "Consultando NeoForge para " + minecraftVersion.Id + "…";
            CreateVanillaButton.IsEnabled = false;
            try
            {
                var versions = await _serverApi.GetNeoForgeVersionsAsync(minecraftVersion.Id);
                // Drops a late reply. For example, the user picks 1.21.1 and then 1.20.4 before
                // the answer arrives: the 1.21.1 list is discarded, and the call started for
                // 1.20.4 fills the picker. Switching to another type also discards the reply.
                if (_selectedServerType != "NeoForge"
                    || (ServerVersionCombo.SelectedItem as MinecraftVersionDto)?.Id != minecraftVersion.Id)
                    return;
                DistributionVersionCombo.ItemsSource = versions;
                // The first entry in the API's order is preselected, which makes SelectedItem
                // non-null and lets Create be enabled on the next line.
                DistributionVersionCombo.SelectedIndex = versions.Count > 0 ? 0 : -1;
                DistributionVersionCombo.PlaceholderText = versions.Count > 0 ? "Selecciona NeoForge" : "No hay versiones compatibles";
                // Stays disabled if a server operation began during the request, or if the version
                // has no compatible entries.
                DistributionVersionCombo.IsEnabled = !_serverOperationRunning && versions.Count > 0;
                CreateVanillaButton.IsEnabled = Session.EsAdmin && !_serverOperationRunning && versions.Count > 0;
            }
            catch (Exception ex)
            {
                DistributionVersionCombo.ItemsSource = null;
                DistributionVersionCombo.PlaceholderText = "No se pudo cargar el catálogo";
                CreateVanillaButton.IsEnabled = false;
                // The error text goes to the detail line, and the status line keeps its previous
                // message.
                ServerInstallDetailText.Text = ex.Message;
            }
        }

        /// <summary>
        /// Same pattern as RefreshNeoForgeVersionsAsync, for stable Paper builds. It also disables
        /// Create when no Minecraft version is selected.
        /// </summary>
        private async Task RefreshPaperBuildsAsync()
        {
            if (ServerVersionCombo.SelectedItem is not MinecraftVersionDto minecraftVersion)
            {
                DistributionVersionCombo.ItemsSource = null;
                CreateVanillaButton.IsEnabled = false;
                return;
            }
            DistributionVersionCombo.IsEnabled = false;
            // Cleared before the request as well, so builds of the previously chosen version can't
            // be picked while the new list loads.
            DistributionVersionCombo.ItemsSource = null;
            DistributionVersionCombo.PlaceholderText = "Consultando builds Paper para " + minecraftVersion.Id + "…";
            CreateVanillaButton.IsEnabled = false;
            try
            {
                var builds = await _serverApi.GetPaperBuildsAsync(minecraftVersion.Id);
                if (_selectedServerType != "Paper"
                    || (ServerVersionCombo.SelectedItem as MinecraftVersionDto)?.Id != minecraftVersion.Id)
                    return;
                DistributionVersionCombo.ItemsSource = builds;
                DistributionVersionCombo.SelectedIndex = builds.Count > 0 ? 0 : -1;
                DistributionVersionCombo.PlaceholderText = builds.Count > 0 ? "Selecciona build Paper" : "No hay builds estables";
                DistributionVersionCombo.IsEnabled = !_serverOperationRunning && builds.Count > 0;
                CreateVanillaButton.IsEnabled = Session.EsAdmin && !_serverOperationRunning && builds.Count > 0;
            }
            catch (Exception ex)
            {
                DistributionVersionCombo.ItemsSource = null;
                DistributionVersionCombo.PlaceholderText = "No se pudo cargar el catálogo";
                CreateVanillaButton.IsEnabled = false;
                ServerInstallDetailText.Text = ex.Message;
            }
        }

        /// <summary>
        /// Called once from Minecraft_Loaded. It loads the official version catalogue, then the
        /// server list. A failure in either request shows the same connection message, with the
        /// exception text as detail.
        /// </summary>
        private async Task LoadServerPanelAsync()
        {
            try
            {
                ServerInstallStatusText.Text = "Consultando versiones Vanilla…";
                var versions = await _serverApi.GetVersionsAsync();
                ServerVersionCombo.ItemsSource = versions;
                if (versions.Count > 0)
                    ServerVersionCombo.SelectedItem = versions.FirstOrDefault(version => version.IsLatestRelease) ?? versions[0];
                ServerInstallStatusText.Text = $"{versions.Count} versiones oficiales de Minecraft disponibles.";
                // Runs after the catalogue, so a server list error also lands in this catch.
                await RefreshServersAsync(null);
            }
            catch (Exception ex)
            {
                ServerInstallStatusText.Text = "No se pudo conectar con ServerAPI.";
                ServerInstallDetailText.Text = ex.Message;
            }
        }

        /// <summary>
        /// Reloads every server from the API and restores the selection by name. API errors
        /// propagate, so every caller wraps this call in its own try.
        /// </summary>
        private async Task RefreshServersAsync(string? selectName = null)
        {
            // The name is taken before the collection is cleared. Clearing drops the list
            // selection, and ServersList_SelectionChanged then sets _activeServerName to null.
            string? previousName = selectName ?? _activeServerName;
            var servers = await _serverApi.GetServersAsync();
            _minecraftServers.Clear();
            foreach (var server in servers)
                _minecraftServers.Add(server);
            // Matches case-insensitively. When no item matches, the first server is selected
            // instead.
            var selected = _minecraftServers.FirstOrDefault(server =>
                string.Equals(server.Name, previousName, StringComparison.OrdinalIgnoreCase));
            if (selected != null)
                ServersList.SelectedItem = selected;
            else if (_minecraftServers.Count > 0)
                ServersList.SelectedIndex = 0;
            else
            {
                // With no servers left there is nothing to validate, so the EULA panel is hidden
                // and the active name is cleared.
                _activeServerName = null;
                EulaPanel.Visibility = Visibility.Collapsed;
            }
            // The client tab follows the same match or the first server. This re-runs
            // ClientServerCombo_SelectionChanged, which rebuilds the client option panel.
            ClientServerCombo.SelectedItem = selected ?? _minecraftServers.FirstOrDefault();
            NoServersText.Visibility = _minecraftServers.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Both tabs use this handler. After the list reloads, it also refreshes the status texts
        /// of the selected server.
        /// </summary>
        private async void RefreshServersButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await RefreshServersAsync(null);
                if (ServersList.SelectedItem is MinecraftServerDto server)
                    await RefreshServerStatusAsync(server.Name);
            }
            catch (Exception ex)
            {
                ServerInstallDetailText.Text = ex.Message;
            }
        }

        /// <summary>
        /// Keeps _activeServerName in step with the list. That name is what AcceptEulaButton_Click
        /// validates, and the fallback target of start and stop when a button has no Tag.
        /// </summary>
        private async void ServersList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ServersList.SelectedItem is not MinecraftServerDto server)
            {
                _activeServerName = null;
                EulaPanel.Visibility = Visibility.Collapsed;
                return;
            }
            _activeServerName = server.Name;
            UpdateSelectedServer(server);
            try
            {
                await RefreshServerStatusAsync(server.Name);
            }
            catch (Exception ex)
            {
                ServerInstallDetailText.Text = ex.Message;
            }
        }

        /// <summary>
        /// Shows the EULA panel only when the server's EULA is not yet accepted and its Status is
        /// "ReadyForEula" or "StartupValidationFailed". A null server leaves everything as it is.
        /// </summary>
        private void UpdateSelectedServer(MinecraftServerDto? server)
        {
            if (server is null)
                return;
            EulaPanel.Visibility = !server.EulaAccepted && (server.Status is "ReadyForEula" or "StartupValidationFailed")
                ? Visibility.Visible : Visibility.Collapsed;
            // The checkbox is cleared on every call, including the ones made during polling, so
            // acceptance must be confirmed again for each server and after each refresh.
            AcceptEulaCheckBox.IsChecked = false;
            AcceptEulaButton.IsEnabled = false;
        }

        /// <summary>
        /// Recomputes every control that depends on the admin role. It runs on Loaded and whenever
        /// Session reports a role change, and asks each list item to refresh its permission-based
        /// members.
        /// </summary>
        private void RefreshMinecraftRoleUi()
        {
            ServerAdminNotice.Visibility = Session.EsAdmin ? Visibility.Collapsed : Visibility.Visible;
            CreateVanillaButton.IsEnabled = Session.EsAdmin && !_serverOperationRunning
                && (_selectedServerType == "Vanilla"
                    ? ServerVersionCombo.SelectedItem is MinecraftVersionDto
                    : DistributionVersionCombo.SelectedItem is MinecraftVersionDto);
            AcceptEulaButton.IsEnabled = Session.EsAdmin && AcceptEulaCheckBox.IsChecked == true && !_serverOperationRunning;
            foreach (var server in _minecraftServers)
                server.RefreshPermissions();
        }

        /// <summary>
        /// Makes two requests in sequence: the status call fills the progress bar and texts, and
        /// the server call refreshes the list item. Either request can throw. The polling loops
        /// catch that, while the selection handlers show it in the detail text.
        /// </summary>
        private async Task RefreshServerStatusAsync(string name)
        {
            var status = await _serverApi.GetStatusAsync(name);
            ServerInstallProgress.Value = status.ProgressPercent;
            ServerInstallStatusText.Text = $"{status.Operation}: {status.State} · {status.CurrentStep}";
            // A non-empty error is shown in place of the normal status message.
            ServerInstallDetailText.Text = string.IsNullOrWhiteSpace(status.Error) ? status.Message : status.Error;
            var server = await _serverApi.GetServerAsync(name);
            // The matching list item is passed to UpdateFrom and then used in place of the fetched
            // object, so the selection below works on the instance the lists hold. If no item
            // matches, the fetched object is used as is.
            for (int index = 0; index < _minecraftServers.Count; index++)
            {
                if (string.Equals(_minecraftServers[index].Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    _minecraftServers[index].UpdateFrom(server);
                    server = _minecraftServers[index];
                    break;
                }
            }
            // Only the active server is re-selected, so polling another server never moves the
            // list selection.
            if (string.Equals(_activeServerName, name, StringComparison.OrdinalIgnoreCase))
            {
                ServersList.SelectedItem = server;
                UpdateSelectedServer(server);
            }
        }

        /// <summary>
        /// Handles all three server types, whatever its name says. It validates the form, creates
        /// the server record, reloads the list, starts the install and polls it until done, then
        /// refreshes. Any failure is shown, followed by a best-effort status refresh.
        /// </summary>
        private async void CreateVanillaButton_Click(object sender, RoutedEventArgs e)
        {
            if (!Session.EsAdmin)
            {
                ServerInstallStatusText.Text = "Solo una cuenta administradora puede crear o instalar servidores.";
                return;
            }
            // Guards the switches below, whose default arm would otherwise treat an unknown type
            // as Vanilla.
            if (_selectedServerType is not ("Vanilla" or "NeoForge" or "Paper"))
                return;
            if (ServerVersionCombo.SelectedItem is not MinecraftVersionDto version)
            {
                ServerInstallStatusText.Text = "Selecciona una versión de Minecraft.";
                return;
            }
            string? name = ServerNameBox.Text?.Trim();
            if (string.IsNullOrWhiteSpace(name))
            {
                ServerInstallStatusText.Text = "Escribe un nombre para el servidor.";
                return;
            }
            // Example: initial 4096 MB with maximum 2048 MB is rejected. Equal values, such as
            // 2048 and 2048, pass.
            if (MinimumMemoryBox.Value > MaximumMemoryBox.Value)
            {
                ServerInstallStatusText.Text = "La RAM máxima debe ser igual o superior a la inicial.";
                return;
            }
            // NumberBox yields NaN when empty, which the finite check rejects. The later (int)
            // casts drop any fraction, so 25565.9 becomes 25565.
            if (!double.IsFinite(ServerPortBox.Value) || ServerPortBox.Value < 1 || ServerPortBox.Value > 65535)
            {
                ServerInstallStatusText.Text = "El puerto debe estar entre 1 y 65535.";
                return;
            }
            // Vanilla ignores this value. The other two types require it, and the null check below
            // is what makes the later distribution! uses hold.
            var distribution = DistributionVersionCombo.SelectedItem as MinecraftVersionDto;
            if (_selectedServerType != "Vanilla" && distribution is null)
            {
                ServerInstallStatusText.Text = "Selecciona una versión de " + _selectedServerType + " compatible.";
                return;
            }
            // Locks the type buttons, the list and the pickers until the finally block.
            SetServerOperation(true);
            ServerInstallProgress.Value = 0;
            EulaPanel.Visibility = Visibility.Collapsed;
            try
            {
                ServerInstallStatusText.Text = "Creando la carpeta y el registro del servidor…";
                if (_selectedServerType == "NeoForge")
                    await _serverApi.CreateNeoForgeAsync(name, version.Id, distribution!.Id, (int)ServerPortBox.Value);
                else if (_selectedServerType == "Paper")
                    await _serverApi.CreatePaperAsync(name, version.Id, distribution!.Id, (int)ServerPortBox.Value);
                else
                    await _serverApi.CreateVanillaAsync(name, version.Id, (int)ServerPortBox.Value);
                // Set before the refresh, so the list selects the new server and polling updates
                // the panels for it.
                _activeServerName = name;
                await RefreshServersAsync(name);
                ServerInstallStatusText.Text = "Iniciando la instalación de " + _selectedServerType + " y Java…";
                // The install call is started but not awaited here, so PollInstallationAsync can
                // refresh the progress while it runs. Memory values go to the install step only,
                // and the port goes to the create step only.
                Task installTask = _selectedServerType switch
                {
                    "NeoForge" => _serverApi.InstallNeoForgeAsync(name, version.Id, distribution!.Id,
                        (int)MinimumMemoryBox.Value, (int)MaximumMemoryBox.Value),
                    "Paper" => _serverApi.InstallPaperAsync(name, version.Id, distribution!.Id,
                        (int)MinimumMemoryBox.Value, (int)MaximumMemoryBox.Value),
                    _ => _serverApi.InstallVanillaAsync(name, version.Id,
                        (int)MinimumMemoryBox.Value, (int)MaximumMemoryBox.Value)
                };
                // Returns once the task has completed, whether or not it failed. The await on the
                // next line rethrows an install failure into the catch below.
                await PollInstallationAsync(name, installTask);
                await installTask;
                await RefreshServersAsync(name);
                await RefreshServerStatusAsync(name);
                // The EULA panel shown by the refresh above is the next step the admin must take.
                ServerInstallStatusText.Text = _selectedServerType + " instalado. Revisa la EULA para completar la validación del primer arranque.";
            }
            catch (Exception ex)
            {
                ServerInstallStatusText.Text = "No se pudo completar la instalación " + _selectedServerType + ".";
                ServerInstallDetailText.Text = ex.Message;
                // Best effort: a failure here is ignored so the install error stays on screen.
                try
                {
                    await RefreshServerStatusAsync(name);
                }
                catch
                {
                }
            }
            finally
            {
                // Always unlocks the UI, even when the create call failed before any install
                // began.
                SetServerOperation(false);
            }
        }

        /// <summary>
        /// Waits 700 ms, then each round refreshes the status and waits until the operation
        /// completes or 1200 ms pass, whichever comes first. A last refresh runs after completion.
        /// Example: an operation ending at 3 s gets refreshes near 0.7 s, 1.9 s and 3 s, plus
        /// request time. It never observes the operation's exception; callers await the task
        /// themselves.
        /// </summary>
        private async Task PollInstallationAsync(string name, Task operation)
        {
            await Task.Delay(700);
            while (!operation.IsCompleted)
            {
                try
                {
                    await RefreshServerStatusAsync(name);
                }
                catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                }
                catch (Exception ex)
                {
                    ServerInstallDetailText.Text = "Esperando el estado de ServerAPI: " + ex.Message;
                }
                // WhenAny ends the wait early when the operation completes, so the loop condition
                // is checked again without a full 1200 ms delay.
                await Task.WhenAny(operation, Task.Delay(1200));
            }
            try
            {
                await RefreshServerStatusAsync(name);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Only admins can press the button, and never during a server operation.
        /// </summary>
        private void AcceptEulaCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            AcceptEulaButton.IsEnabled = Session.EsAdmin && AcceptEulaCheckBox.IsChecked == true && !_serverOperationRunning;
        }

        private void AcceptEulaCheckBox_Unchecked(object sender, RoutedEventArgs e) =>
            AcceptEulaButton.IsEnabled = false;

        /// <summary>
        /// Validates the active server after the admin has ticked the checkbox. The acceptance
        /// request is polled like an install, and the list and status are refreshed when it ends.
        /// </summary>
        private async void AcceptEulaButton_Click(object sender, RoutedEventArgs e)
        {
            if (!Session.EsAdmin)
            {
                ServerInstallStatusText.Text = "Solo una cuenta administradora puede validar la instalación del servidor.";
                return;
            }
            if (AcceptEulaCheckBox.IsChecked != true || string.IsNullOrWhiteSpace(_activeServerName))
                return;
            // Copied so that selection changes during polling can't redirect the rest of the
            // operation to another server.
            string name = _activeServerName;
            SetServerOperation(true);
            try
            {
                ServerInstallStatusText.Text = "Aceptando la EULA y validando el primer arranque…";
                Task acceptanceTask = _serverApi.AcceptEulaAsync(name);
                // The same polling helper as installs, so the first-start validation shows live
                // progress.
                await PollInstallationAsync(name, acceptanceTask);
                await acceptanceTask;
                await RefreshServersAsync(name);
                await RefreshServerStatusAsync(name);
                ServerInstallStatusText.Text = "Servidor validado y listo. Puedes iniciarlo desde aquí.";
            }
            catch (Exception ex)
            {
                ServerInstallStatusText.Text = "No se pudo validar el servidor.";
                ServerInstallDetailText.Text = ex.Message;
                try
                {
                    await RefreshServerStatusAsync(name);
                }
                catch
                {
                }
            }
            finally
            {
                SetServerOperation(false);
            }
        }

        /// <summary>
        /// The row's Tag holds its own MinecraftServerDto. Selecting it first moves
        /// _activeServerName through the selection handler, and without a Tag the active name is
        /// used. After the start request it polls once a second, at most 60 times (about a minute
        /// plus request time), and stops on "Failed" or "Running".
        /// </summary>
        private async void StartServerButton_Click(object sender, RoutedEventArgs e)
        {
            var serverItem = (sender as FrameworkElement)?.Tag as MinecraftServerDto;
            if (serverItem is not null)
                ServersList.SelectedItem = serverItem;
            string? name = serverItem is not null ? serverItem.Name : _activeServerName;
            if (string.IsNullOrWhiteSpace(name))
                return;
            _activeServerName = name;
            SetServerOperation(true);
            try
            {
                ServerInstallStatusText.Text = "Iniciando servidor…";
                var server = await _serverApi.StartAsync(name);
                ServerInstallStatusText.Text = "Servidor " + server.RuntimeState + ". Esperando a que Minecraft termine de arrancar…";
                for (int attempt = 0; attempt < 60; attempt++)
                {
                    await Task.Delay(1000);
                    // Each attempt refreshes the status panel and then fetches the server again to
                    // read its RuntimeState.
                    await RefreshServerStatusAsync(name);
                    var current = await _serverApi.GetServerAsync(name);
                    if (current.RuntimeState == "Failed")
                    {
                        ServerInstallStatusText.Text = "El proceso del servidor terminó con error.";
                        ServerInstallDetailText.Text = string.IsNullOrWhiteSpace(current.LastError)
                            ? "Consulta runtime.log y los registros del servidor para ver el motivo."
                            : current.LastError;
                        // Breaks out with the error shown. If neither state appears within 60
                        // attempts, the loop just ends and the last "waiting" message stays.
                        break;
                    }
                    if (current.RuntimeState == "Running")
                        break;
                }
            }
            catch (Exception ex)
            {
                ServerInstallStatusText.Text = "No se pudo iniciar el servidor.";
                ServerInstallDetailText.Text = ex.Message;
            }
            finally
            {
                // The UI is unlocked before the final refresh, so a slow or failing refresh can't
                // keep the controls disabled.
                SetServerOperation(false);
                try
                {
                    await RefreshServerStatusAsync(name);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Non-admins return without a message. The stop request runs as a task while the status is
        /// polled every 900 ms, with an indeterminate progress bar because stopping reports no
        /// percentage.
        /// </summary>
        private async void StopServerButton_Click(object sender, RoutedEventArgs e)
        {
            if (!Session.EsAdmin)
                return;
            var serverItem = (sender as FrameworkElement)?.Tag as MinecraftServerDto;
            if (serverItem is not null)
                ServersList.SelectedItem = serverItem;
            string? name = serverItem is not null ? serverItem.Name : _activeServerName;
            if (string.IsNullOrWhiteSpace(name))
                return;
            _activeServerName = name;
            SetServerOperation(true);
            ServerInstallDetailText.Text = string.Empty;
            ServerInstallProgress.IsIndeterminate = true;
            try
            {
                ServerInstallStatusText.Text = "Deteniendo el servidor de forma segura…";
                var stopTask = _serverApi.StopAsync(name);
                // A short delay before the first poll, so a fast stop can finish without any
                // status request.
                await Task.Delay(250);
                while (!stopTask.IsCompleted)
                {
                    try
                    {
                        await RefreshServerStatusAsync(name);
                        // Reads the list item that RefreshServerStatusAsync has just updated, to
                        // tell "Stopping" (world being saved) from any other wait.
                        string? state = _minecraftServers
                            .FirstOrDefault(item => string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase))
                            ?.RuntimeState;
                        ServerInstallStatusText.Text = state == "Stopping"
                            ? "Minecraft está guardando el mundo y deteniendo el servidor…"
                            : "ServerAPI está esperando a que termine el servidor…";
                    }
                    catch (Exception ex)
                    {
                        ServerInstallDetailText.Text = "Esperando confirmación de la API: " + ex.Message;
                    }
                    await Task.WhenAny(stopTask, Task.Delay(900));
                }
                // Rethrows a stop failure into the catch, after polling has ended.
                await stopTask;
                await RefreshServerStatusAsync(name);
                ServerInstallStatusText.Text = "Servidor detenido correctamente.";
            }
            catch (Exception ex)
            {
                ServerInstallStatusText.Text = "No se pudo detener el servidor.";
                ServerInstallDetailText.Text = ex.Message;
            }
            finally
            {
                // Reset before unlocking, so the bar leaves indeterminate mode even when stopping
                // failed.
                ServerInstallProgress.IsIndeterminate = false;
                SetServerOperation(false);
                try
                {
                    await RefreshServerStatusAsync(name);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Takes the server from the row Tag, else from the list selection. It asks for
        /// confirmation, then deletes the whole server on the API side. Close is the default
        /// button, so pressing Enter cancels.
        /// </summary>
        private async void DeleteServerButton_Click(object sender, RoutedEventArgs e)
        {
            if (!Session.EsAdmin)
            {
                ServerInstallStatusText.Text = "Solo una cuenta administradora puede eliminar servidores.";
                return;
            }
            var server = (sender as FrameworkElement)?.Tag as MinecraftServerDto
                         ?? ServersList.SelectedItem as MinecraftServerDto;
            if (server is null)
                return;
            // Selecting the row first makes the EULA panel and status texts match the server named
            // in the dialog.
            ServersList.SelectedItem = server;
            string name = server.Name;
            var confirmation = new ContentDialog
            {
                XamlRoot = XamlRoot,
                Title = "Eliminar «" + name + "»",
                Content = "Se eliminará permanentemente la carpeta completa del servidor, incluidos el mundo, la configuración, las copias de seguridad, Java y los logs. Esta acción no se puede deshacer.",
                PrimaryButtonText = "Eliminar servidor",
                CloseButtonText = "Cancelar",
                DefaultButton = ContentDialogButton.Close,
            };
            if (await confirmation.ShowAsync() != ContentDialogResult.Primary)
                return;
            SetServerOperation(true);
            try
            {
                ServerInstallStatusText.Text = "Eliminando el servidor " + name + "…";
                await _serverApi.DeleteAsync(name);
                // Cleared before the refresh, so the deleted name is not looked for and the first
                // remaining server gets selected.
                _activeServerName = null;
                await RefreshServersAsync(null);
                ServerInstallStatusText.Text = "El servidor " + name + " y sus archivos se han eliminado.";
                ServerInstallDetailText.Text = string.Empty;
            }
            catch (Exception ex)
            {
                ServerInstallStatusText.Text = "No se pudo eliminar el servidor.";
                ServerInstallDetailText.Text = ex.Message;
                // On failure the server may still exist, so its status is re-read to show what
                // state it was left in.
                try
                {
                    await RefreshServerStatusAsync(name);
                }
                catch
                {
                }
            }
            finally
            {
                SetServerOperation(false);
            }
        }

        /// <summary>
        /// The only place that locks and unlocks the server tab. The flag it sets is also read by
        /// SelectServerType, the catalogue loads and the EULA checkbox, so every running operation
        /// must end with SetServerOperation(false).
        /// </summary>
        private void SetServerOperation(bool running)
        {
            _serverOperationRunning = running;
            // Vanilla needs a Minecraft version; NeoForge and Paper need a distribution entry,
            // which can exist only once a version is chosen.
            CreateVanillaButton.IsEnabled = Session.EsAdmin && !running
                && (_selectedServerType == "Vanilla"
                    ? ServerVersionCombo.SelectedItem is MinecraftVersionDto
                    : DistributionVersionCombo.SelectedItem is MinecraftVersionDto);
            VanillaTypeButton.IsEnabled = !running;
            NeoForgeTypeButton.IsEnabled = !running;
            PaperTypeButton.IsEnabled = !running;
            ServersList.IsEnabled = !running;
            // The picker returns only for NeoForge or Paper, and only once a catalogue has been
            // loaded into it.
            DistributionVersionCombo.IsEnabled = !running
                && _selectedServerType is "NeoForge" or "Paper"
                && DistributionVersionCombo.ItemsSource != null;
            // Re-evaluates the EULA panel for the current row, which also clears its checkbox.
            UpdateSelectedServer(ServersList.SelectedItem as MinecraftServerDto);
            AcceptEulaButton.IsEnabled = !running && Session.EsAdmin && AcceptEulaCheckBox.IsChecked == true;
        }

        /// <summary>
        /// Each call takes a new request id. After the awaited WebView2 initialisation, a call
        /// whose id has been overtaken returns without touching Source, so the last type selected
        /// wins. The Source is set only when the address differs, so the same video is not
        /// reloaded.
        /// </summary>
        private async Task LoadServerTutorialVideoAsync(string type)
        {
            // Maps the type to a title and a fixed video id. Any type other than NeoForge or Paper
            // falls back to the Vanilla entry.
            var (title, videoId) = type switch
            {
                "NeoForge" => ("NeoForge", "47i_uJ3UQNw"),
                "Paper" => ("Paper", "kxTZb0FYiTU"),
                _ => ("Vanilla", "MmB9b5njVbA")
            };
            int requestId = ++_tutorialRequestId;
            ServerTutorialTitle.Text = "Vídeo de servidor " + title;
            try
            {
                await ServerTutorialWebView.EnsureCoreWebView2Async();
                if (requestId != _tutorialRequestId)
                    return;
                var source = new Uri("https://dalletro.example/ytb/ytplayer.html?id=" + videoId);
                if (ServerTutorialWebView.Source?.AbsoluteUri != source.AbsoluteUri)
                    ServerTutorialWebView.Source = source;
            }
            catch (Exception ex)
            {
                // A video failure is only reported in the detail text and never blocks server
                // management.
                ServerInstallDetailText.Text = "No se pudo cargar el vídeo de " + title + ": " + ex.Message;
            }
        }

        /// <summary>
        /// Available only for NeoForge servers, and only after _helper exists. The mods dialog gets
        /// the local client folder and whether that client is installed. The list is refreshed
        /// after the dialog closes, and errors from that refresh are ignored.
        /// </summary>
        private async void ManageNeoForgeModsButton_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as FrameworkElement)?.Tag is not MinecraftServerDto server
                || server.Type != "NeoForge" || _helper is null)
                return;
            string directory = _helper.ObtenerDirectorioCliente(server.Type, server.Name);
            bool installed = _helper.ClienteVersionInstalado(directory, GetClientVersionId(server));
            var dialog = new NeoForgeModsDialog(server, directory, installed, _serverApi, XamlRoot);
            await dialog.ShowAsync();
            try
            {
                await RefreshServersAsync(server.Name);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same flow for Paper plugins. It needs no client folder, so it doesn't depend on _helper.
        /// </summary>
        private async void ManagePaperPluginsButton_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as FrameworkElement)?.Tag is not MinecraftServerDto server || server.Type != "Paper")
                return;
            var dialog = new PaperPluginsDialog(server, _serverApi, XamlRoot);
            await dialog.ShowAsync();
            try
            {
                await RefreshServersAsync(server.Name);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Paired with the subscription in Minecraft_Loaded, so an unloaded page stops reacting to
        /// role changes.
        /// </summary>
        private void Minecraft_Unloaded(object sender, RoutedEventArgs e) =>
            Session.OnRoleChanged -= Minecraft_OnRoleChanged;

        /// <summary>
        /// Queues the refresh on the page's dispatcher, so the UI is updated from its own thread
        /// whatever thread raises the role event.
        /// </summary>
        private void Minecraft_OnRoleChanged(bool isAdmin)
        {
            DispatcherQueue.TryEnqueue(RefreshMinecraftRoleUi);
        }

        /// <summary>
        /// Visibility is decided on the dispatcher after this handler returns, once the row
        /// template has applied its DataContext and Tag.
        /// </summary>
        private void ManageNeoForgeModsButton_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is Button button)
                button.DispatcherQueue.TryEnqueue(() => UpdateServerActionVisibility(button, "NeoForge"));
        }

        /// <summary>
        /// Recycled rows get a new item through DataContextChanged, so visibility must be
        /// re-decided for the new server type.
        /// </summary>
        private void ManageNeoForgeModsButton_DataContextChanged(FrameworkElement sender, DataContextChangedEventArgs e)
        {
            if (sender is Button button)
                button.DispatcherQueue.TryEnqueue(() => UpdateServerActionVisibility(button, "NeoForge"));
        }

        private void ManagePaperPluginsButton_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is Button button)
                button.DispatcherQueue.TryEnqueue(() => UpdateServerActionVisibility(button, "Paper"));
        }

        private void ManagePaperPluginsButton_DataContextChanged(FrameworkElement sender, DataContextChangedEventArgs e)
        {
            if (sender is Button button)
                button.DispatcherQueue.TryEnqueue(() => UpdateServerActionVisibility(button, "Paper"));
        }

        /// <summary>
        /// Checks DataContext first, then the bound Tag. The button is collapsed when neither is a
        /// server or when the type differs, so a NeoForge row never shows the Plugins button.
        /// </summary>
        private static void UpdateServerActionVisibility(Button button, string requiredType)
        {
            var server = button.DataContext as MinecraftServerDto ?? button.Tag as MinecraftServerDto;
            button.Visibility = server?.Type == requiredType ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Switches to the client tab and reloads the list, keeping the current client server
        /// selected by name. It then re-checks mods even when the reload failed, so row buttons
        /// still reflect the local install.
        /// </summary>
        private async void ClientTabButton_Click(object sender, RoutedEventArgs e)
        {
            SelectMinecraftTab(false);
            try
            {
                await RefreshServersAsync(_selectedClientServer?.Name);
            }
            catch (Exception ex)
            {
                ClientProfileStatusText.Text = "No se pudo actualizar el estado del servidor: " + ex.Message;
            }
            await CheckClientInstallationsAndModsAsync();
        }

        private void ServersTabButton_Click(object sender, RoutedEventArgs e) =>
            SelectMinecraftTab(true);

        /// <summary>
        /// Public entry point that opens the server management tab directly.
        /// </summary>
        public void AbrirGestionServidores() =>
            SelectMinecraftTab(true);

        /// <summary>
        /// Resets both buttons to their normal colours and swaps them when the servers tab is
        /// shown. Green marks the active tab.
        /// </summary>
        private void SelectMinecraftTab(bool showServers)
        {
            ClientPanel.Visibility = showServers ? Visibility.Collapsed : Visibility.Visible;
            ServersPanel.Visibility = showServers ? Visibility.Visible : Visibility.Collapsed;
            ClientTabButton.Background = new Microsoft.UI.Xaml.Media.SolidColorBrush(
                Windows.UI.Color.FromArgb(0xFF, 0x24, 0xA1, 0x48));
            ServersTabButton.Background = new Microsoft.UI.Xaml.Media.SolidColorBrush(
                Windows.UI.Color.FromArgb(0xFF, 0x33, 0x33, 0x33));
            if (showServers)
            {
                ClientTabButton.Background = new Microsoft.UI.Xaml.Media.SolidColorBrush(
                    Windows.UI.Color.FromArgb(0xFF, 0x33, 0x33, 0x33));
                ServersTabButton.Background = new Microsoft.UI.Xaml.Media.SolidColorBrush(
                    Windows.UI.Color.FromArgb(0xFF, 0x24, 0xA1, 0x48));
            }
        }

        // --- Client profiles and installation ---
        private async void Minecraft_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding keeps exactly one subscription when the page is loaded more
            // than once.
            Session.OnRoleChanged -= Minecraft_OnRoleChanged;
            Session.OnRoleChanged += Minecraft_OnRoleChanged;
            RefreshMinecraftRoleUi();
            // The helper must exist before the server list loads. The client selection handler,
            // the row Loaded handlers and the mod check all use it to find client folders, and
            // skip that work while it is null.
            _helper = new MinecraftLauncherHelper(TXT_Progreso, DispatcherQueue);
            ClientPlayerGamertagText.Text = Session.Usuario?.Gamertag ?? "Usuario no identificado";
            // Profiles are loaded before the servers, so the first client selection shows the
            // saved options instead of defaults.
            await LoadClientProfilesAsync();
            // The server list and the tutorial video load concurrently. Each one catches its own
            // errors, so neither can stop the other.
            await Task.WhenAll(
                LoadServerPanelAsync(),
                LoadServerTutorialVideoAsync(_selectedServerType)
            );
            await LoadActiveSkinPreviewAsync();
            // The pending PNG takes priority. The gallery image is shown only when there is no
            // pending file or no bitmap could be loaded from it.
            if (!await LoadPendingSkinPreviewAsync())
                MostrarSkinActual();
            ClientNoServersText.Visibility = _minecraftServers.Count == 0
                ? Visibility.Visible : Visibility.Collapsed;
            // Guarantees a selected client row whenever servers exist, so the option panel is
            // never left blank.
            if (ClientServerCombo.SelectedItem == null && _minecraftServers.Count > 0)
                ClientServerCombo.SelectedIndex = 0;
            // Runs last, when servers, helper and selection are all in place.
            await CheckClientInstallationsAndModsAsync();
        }

        /// <summary>
        /// A missing file keeps the empty dictionary. An unreadable file or invalid JSON is
        /// replaced by an empty one, and no error ever reaches the user.
        /// </summary>
        private async Task LoadClientProfilesAsync()
        {
            try
            {
                if (File.Exists(_clientProfilesPath))
                {
                    var json = await File.ReadAllTextAsync(_clientProfilesPath);
                    // The ?? covers a file that contains the JSON literal null.
                    _clientProfiles = JsonSerializer.Deserialize<Dictionary<string, ClientLaunchProfile>>(json)
                        ?? new Dictionary<string, ClientLaunchProfile>(StringComparer.OrdinalIgnoreCase);
                }
            }
            catch
            {
                _clientProfiles = new Dictionary<string, ClientLaunchProfile>(StringComparer.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// NeoForge keys include the distribution version, e.g. "Survival|NeoForge|1.21.1|21.1.77".
        /// Vanilla and Paper both use "Survival|Vanilla|1.21.1". Changing this format orphans the
        /// profiles already saved under the old keys.
        /// </summary>
        private string GetClientProfileKey(MinecraftServerDto server) =>
            server.Type == "NeoForge"
                ? $"{server.Name}|NeoForge|{server.MinecraftVersion}|{server.DistributionVersion}"
                : server.Name + "|Vanilla|" + server.MinecraftVersion;

        /// <summary>
        /// Looks up the full key first, then a key equal to the bare Minecraft version, then falls
        /// back to a new default profile. The default is not stored until a save.
        /// </summary>
        private ClientLaunchProfile GetClientProfile(MinecraftServerDto server) =>
            _clientProfiles.TryGetValue(GetClientProfileKey(server), out var profile) ? profile
            : _clientProfiles.TryGetValue(server.MinecraftVersion, out profile) ? profile
            : new ClientLaunchProfile();

        /// <summary>
        /// Also called directly with null arguments after installs, removals and launches, to
        /// redraw the option panel from disk state. A null selection clears and disables every
        /// option. Otherwise it checks support and install state, fills the options from the
        /// profile and starts the skin preview for that server.
        /// </summary>
        private void ClientServerCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _selectedClientServer = ClientServerCombo.SelectedItem as MinecraftServerDto;
            ClientNoServersText.Visibility = _minecraftServers.Count == 0
                ? Visibility.Visible : Visibility.Collapsed;
            var server = _selectedClientServer;
            if (server is null)
            {
                SelectedClientSummary.Text = "Selecciona un servidor para ver la configuración compatible.";
                ClientProfileStatusText.Text = string.Empty;
                ClientServerAddressBox.Text = string.Empty;
                ClientServerAddressBox.IsEnabled = false;
                ClientAutoConnectSwitch.IsEnabled = false;
                ClientFullscreenSwitch.IsEnabled = false;
                ClientMemoryBox.IsEnabled = false;
                SaveClientProfileButton.IsEnabled = false;
                SetActiveSkinPreview(null);
            }
            else
            {
                // Not awaited. The preview prefers the skin already copied into that server's
                // client folder.
                _ = LoadServerSkinPreviewAsync(server);
                // NeoForge is supported only when the server reports its NeoForge version; Vanilla
                // and Paper always are.
                bool supported = server.Type is "Vanilla" or "Paper"
                                 || (server.Type == "NeoForge" && !string.IsNullOrWhiteSpace(server.DistributionVersion));
                string version = GetClientVersionId(server);
                string? directory = supported ? _helper?.ObtenerDirectorioCliente(server.Type, server.Name) : null;
                // Counts as not installed while _helper is null, which is the case before Loaded.
                bool installed = supported && directory is not null && _helper?.ClienteVersionInstalado(directory, version) == true;
                SelectedClientSummary.Text =
                    $"{server.Name}\nMinecraft {server.MinecraftVersion} · {server.Type}"
                    + (server.Type == "Paper" ? "\nEl servidor Paper admite el cliente NeoForge del launcher para cargar skins offline."
                       : server.Type == "Vanilla" ? "\nEl launcher usará un cliente NeoForge sin mods de juego para cargar skins offline."
                       : server.Type == "NeoForge" ? "\nNeoForge " + server.DistributionVersion
                       : string.Empty);
                ClientFullscreenSwitch.IsEnabled = supported;
                ClientAutoConnectSwitch.IsEnabled = supported;
                ClientMemoryBox.IsEnabled = supported;
                ClientServerAddressBox.IsEnabled = supported;
                SaveClientProfileButton.IsEnabled = supported;
                var profile = GetClientProfile(server);
                // Default address is the fixed host plus the server's port. A profile taken from
                // the dictionary is changed in memory here, but reaches the file only on the next
                // save.
                if (string.IsNullOrWhiteSpace(profile.ServerAddress))
                    profile.ServerAddress = $"dalletro.example:{server.Port}";
                ClientServerAddressBox.Text = profile.ServerAddress;
                ClientAutoConnectSwitch.IsOn = profile.AutoConnect;
                ClientFullscreenSwitch.IsOn = profile.FullScreen;
                ClientMemoryBox.Value = profile.MaximumRamMb;
                // Three outcomes: unsupported, supported but not installed, or installed. NeoForge
                // rows also show their distribution version.
                ClientProfileStatusText.Text = !supported
                    ? "Este servidor no tiene una versión NeoForge válida configurada."
                    : !installed ? $"Cliente {server.Type} {server.MinecraftVersion}{(server.Type == "NeoForge" ? " · " + server.DistributionVersion : string.Empty)} no instalado; pulsa «Iniciar» para instalarlo."
                    : $"Cliente {server.Type} {server.MinecraftVersion}{(server.Type == "NeoForge" ? " · " + server.DistributionVersion : string.Empty)} instalado.";
                TXT_Progreso.Text = supported
                    ? (installed ? "El cliente compatible para " + server.Name + " está instalado."
                                  : "El cliente compatible para " + server.Name + " necesita instalarse.")
                    : "No se pudo determinar el perfil NeoForge solicitado por este servidor.";
            }
        }

        /// <summary>
        /// Decides what one press of a client row button does. It validates the address when
        /// auto-connect is on and, for Vanilla or Paper, finds a NeoForge loader version. An
        /// installed client then has its mods synced if flagged, or its server started and the game
        /// launched. A missing client is installed instead.
        /// </summary>
        private async Task PrepareSelectedClientAsync()
        {
            var server = _selectedClientServer;
            // Read before any check. ClientLoaderVersion has no control, so it is carried over
            // from the stored profile.
            var profile = ReadClientProfileOptions();
            string addressError;
            if (server is null || (server.Type != "Vanilla" && server.Type != "NeoForge"
                && server.Type != "Paper"))
                return;
            // The address is checked only when auto-connect is on; manual play needs no valid
            // address.
            if (profile.AutoConnect
                && !TryParseServerAddress(profile.ServerAddress, server.Port,
                    out _, out _, out addressError))
            {
                ClientProfileStatusText.Text = addressError;
                return;
            }
            // Vanilla has no distribution profile. A skin therefore has to go through the
            // same NeoForge-based client for every server type; without a configured Vanilla
            // loader version, discover one compatible with the server's Minecraft version.
            if (server.Type != "NeoForge" && string.IsNullOrWhiteSpace(profile.ClientLoaderVersion))
            {
                ClientProfileStatusText.Text =
                    "Buscando NeoForge compatible con Minecraft " + server.MinecraftVersion
                    + " para cargar la skin offline…";
                try
                {
                    var versions = await _serverApi.GetNeoForgeVersionsAsync(server.MinecraftVersion);
                    // Picks the first id without "beta", else the first id, else empty. Example:
                    // ["21.1.0-beta", "20.4.1"] gives "20.4.1".
                    profile.ClientLoaderVersion = versions
                        .FirstOrDefault(x => !x.Id.Contains("beta", StringComparison.OrdinalIgnoreCase))?.Id
                        ?? versions.FirstOrDefault()?.Id ?? string.Empty;
                    if (string.IsNullOrWhiteSpace(profile.ClientLoaderVersion))
                    {
                        ClientProfileStatusText.Text =
                            "No hay una versión NeoForge para Minecraft " + server.MinecraftVersion
                            + "; sin ella no se puede cargar la skin offline.";
                        return;
                    }
                    // Saved at once, so GetClientVersionId sees the loader version in the install
                    // check below.
                    await SaveClientProfileAsync(server, profile);
                }
                catch (Exception ex)
                {
                    ClientProfileStatusText.Text =
                        "No se pudo preparar el cliente para la skin offline: " + ex.Message;
                    return;
                }
            }
            string gameDirectory = _helper.ObtenerDirectorioCliente(server.Type, server.Name);
            bool installed = _helper.ClienteVersionInstalado(gameDirectory, GetClientVersionId(server));
            if (installed)
            {
                await SaveClientProfileAsync(server, profile);
                // When a NeoForge client's mods are flagged, this press only syncs them. Launching
                // takes another press once the flags are clear.
                if (server.Type == "NeoForge"
                    && (_clientModsOutOfDate.Contains(server.Name)
                        || _clientModsCheckErrors.ContainsKey(server.Name)))
                {
                    _clientOperationRunning = true;
                    // Redraws the rows, so the other row buttons turn disabled while the sync
                    // runs.
                    RefreshClientRowActions();
                    ClientProfileStatusText.Text = "Sincronizando los mods del cliente con el servidor…";
                    try
                    {
                        bool synchronized = await SyncServerModsToClientAsync(server, gameDirectory, true);
                        if (synchronized)
                        {
                            _clientModsOutOfDate.Remove(server.Name);
                            _clientModsCheckErrors.Remove(server.Name);
                            ClientProfileStatusText.Text = "Mods actualizados. Ya puedes conectarte al servidor.";
                        }
                    }
                    finally
                    {
                        _clientOperationRunning = false;
                        RefreshClientRowActions();
                    }
                    // The full check re-runs only after a clean sync, so every row is redrawn from
                    // fresh results. A failed sync leaves its flags and message on screen.
                    if (!_clientModsOutOfDate.Contains(server.Name)
                        && !_clientModsCheckErrors.ContainsKey(server.Name))
                        await CheckClientInstallationsAndModsAsync();
                    return;
                }
                // The game is opened only against a running server. On a false result the status
                // text has already been set.
                if (server.RuntimeState != "Running"
                    && !await EnsureServerRunningForClientAsync(server))
                    return;
                await IniciarMinecraftAsync(server, profile);
            }
            else
                await InstalarMinecraftAsync(server, profile);
        }

        /// <summary>
        /// Returns true only once the server reports "Running". A server in "Starting" is waited
        /// for without a new start call. "Stopping" is refused, and other states need CanStart. It
        /// polls up to 90 times, one second apart, which is about 90 s plus request time.
        /// </summary>
        private async Task<bool> EnsureServerRunningForClientAsync(MinecraftServerDto server)
        {
            // Refuses to overlap another client operation, so two presses can't start the same
            // server twice.
            if (_clientOperationRunning)
                return false;
            _clientOperationRunning = true;
            PR_Spinner.IsActive = true;
            PB_Instalacion.Visibility = Visibility.Visible;
            PB_Instalacion.IsIndeterminate = true;
            RefreshClientRowActions();
            try
            {
                if (server.RuntimeState is not ("Starting" or "Stopping"))
                {
                    if (!server.CanStart)
                    {
                        ClientProfileStatusText.Text = "No se puede iniciar el servidor: "
                                                       + server.StateSummary + ".";
                        return false;
                    }
                    ClientProfileStatusText.Text = "Iniciando el servidor " + server.Name + "…";
                    TXT_Progreso.Text = ClientProfileStatusText.Text;
                    await _serverApi.StartAsync(server.Name);
                }
                else if (server.RuntimeState == "Stopping")
                {
                    ClientProfileStatusText.Text =
                        "El servidor se está deteniendo. Espera a que termine antes de iniciarlo.";
                    return false;
                }
                for (int attempt = 0; attempt < 90; attempt++)
                {
                    var current = await _serverApi.GetServerAsync(server.Name);
                    // Updates the shared list item, so the row buttons show "Iniciando servidor…"
                    // and then the final state while it waits.
                    server.UpdateFrom(current);
                    RefreshClientRowActions();
                    if (server.RuntimeState == "Running")
                    {
                        ClientProfileStatusText.Text = "Servidor iniciado. Abriendo Minecraft…";
                        return true;
                    }
                    if (server.RuntimeState == "Failed")
                    {
                        ClientProfileStatusText.Text = string.IsNullOrWhiteSpace(server.LastError)
                            ? "El servidor terminó con error al arrancar. Revisa el registro del servidor."
                            : "El servidor no pudo arrancar: " + server.LastError;
                        return false;
                    }
                    ClientProfileStatusText.Text =
                        $"Esperando a que arranque el servidor… ({attempt + 1}/90)";
                    await Task.Delay(1000);
                }
                ClientProfileStatusText.Text =
                    "El servidor sigue iniciándose. Vuelve a pulsar cuando aparezca como en ejecución.";
                return false;
            }
            catch (Exception ex)
            {
                ClientProfileStatusText.Text = "No se pudo iniciar el servidor: " + ex.Message;
                return false;
            }
            finally
            {
                // Runs on every return path, so the spinner and the lock never outlive this call.
                PR_Spinner.IsActive = false;
                PB_Instalacion.IsIndeterminate = false;
                PB_Instalacion.Visibility = Visibility.Collapsed;
                _clientOperationRunning = false;
                RefreshClientRowActions();
            }
        }

        /// <summary>
        /// Row buttons carry their server as DataContext. If that row is already selected,
        /// SelectionChanged won't fire, and the options on screen, edited or not, are kept for
        /// the action that follows.
        /// </summary>
        private void SelectClientServerFromRow(object sender)
        {
            MinecraftServerDto server;
            if (sender is not FrameworkElement element
                || (server = element.DataContext as MinecraftServerDto) is null)
                return;
            if (!ReferenceEquals(ClientServerCombo.SelectedItem, server))
                ClientServerCombo.SelectedItem = server;
            else if (!ReferenceEquals(_selectedClientServer, server))
                ClientServerCombo_SelectionChanged(ClientServerCombo, null);
        }

        /// <summary>
        /// Selects the row first, so PrepareSelectedClientAsync reads this row's server and the
        /// options on screen.
        /// </summary>
        private async void ClientRowStartButton_Click(object sender, RoutedEventArgs e)
        {
            if (_clientOperationRunning)
                return;
            SelectClientServerFromRow(sender);
            await PrepareSelectedClientAsync();
        }

        /// <summary>
        /// Sets the row button's first look when the row is created. It returns while _helper is
        /// null, and RefreshClientRowActions redraws the rows later.
        /// </summary>
        private void ClientRowStartButton_Loaded(object sender, RoutedEventArgs e)
        {
            MinecraftServerDto server;
            if (sender is not Button button
                || (server = button.DataContext as MinecraftServerDto) is null
                || _helper is null)
                return;
            bool supported = server.Type is "Vanilla" or "Paper"
                             || (server.Type == "NeoForge" && !string.IsNullOrWhiteSpace(server.DistributionVersion));
            string? directory = supported ? _helper.ObtenerDirectorioCliente(server.Type, server.Name) : null;
            bool installed = supported && directory is not null
                             && _helper.ClienteVersionInstalado(directory, GetClientVersionId(server));
            SetClientActionButton(button, server, supported, installed);
        }

        /// <summary>
        /// Always fully opaque.
        /// </summary>
        private static Windows.UI.Color ClientActionColor(byte r, byte g, byte b) =>
            Windows.UI.Color.FromArgb(255, r, g, b);

        /// <summary>
        /// Chooses label, colour and enabled state. Not installed gives "Instalar". Installed
        /// NeoForge gives "Comprobando…" during a check and "Actualizar" when flagged. Otherwise
        /// the runtime state decides: "Running" gives "Conectarse", "Starting" and "Stopping"
        /// disable the button, and any other state gives "Iniciar servidor" when CanStart, else
        /// "Servidor no listo".
        /// </summary>
        private void SetClientActionButton(Button button, MinecraftServerDto server,
                                           bool supported, bool installed)
        {
            string label = installed ? "Conectarse" : "Instalar";
            var color = installed ? ClientActionColor(33, 136, 56) : ClientActionColor(217, 119, 6);
            // Unsupported rows, such as NeoForge servers without a distribution version, stay
            // disabled whatever their label.
            bool enabled = supported;
            if (server.Type == "NeoForge" && installed)
            {
                if (_clientModsChecking.Contains(server.Name))
                {
                    label = "Comprobando…";
                    color = ClientActionColor(90, 90, 90);
                }
                else if (_clientModsOutOfDate.Contains(server.Name)
                         || _clientModsCheckErrors.ContainsKey(server.Name))
                {
                    label = "Actualizar";
                    color = ClientActionColor(217, 119, 6);
                }
            }
            // Mod states take priority, so the runtime switch applies only to installed clients
            // without a pending check or update.
            if (installed && label != "Actualizar" && label != "Comprobando…")
                switch (server.RuntimeState)
                {
                    case "Running":
                        label = "Conectarse";
                        color = ClientActionColor(33, 136, 56);
                        break;
                    case "Starting":
                    case "Stopping":
                        label = server.RuntimeState == "Starting"
                            ? "Iniciando servidor…" : "Deteniendo servidor…";
                        color = ClientActionColor(90, 90, 90);
                        enabled = false;
                        break;
                    default:
                        if (server.CanStart)
                        {
                            label = "Iniciar servidor";
                            color = ClientActionColor(217, 119, 6);
                        }
                        else
                        {
                            label = "Servidor no listo";
                            color = ClientActionColor(90, 90, 90);
                            enabled = false;
                        }
                        break;
                }
            button.Content = label;
            button.Background = new Microsoft.UI.Xaml.Media.SolidColorBrush(color);
            // Any client operation or running check disables every row, whatever its label.
            button.IsEnabled = enabled && !_clientOperationRunning
                                       && !_clientModsChecking.Contains(server.Name);
            // An error tooltip wins over the out-of-date tooltip. The tooltip is cleared when
            // neither applies, because a recycled button may still carry one.
            if (_clientModsCheckErrors.TryGetValue(server.Name, out var error))
                ToolTipService.SetToolTip(button, "No se pudo comprobar la lista de mods: " + error);
            else if (_clientModsOutOfDate.Contains(server.Name))
                ToolTipService.SetToolTip(button,
                    "Los mods instalados no coinciden con los del servidor. Pulsa para actualizarlos.");
            else
                ToolTipService.SetToolTip(button, null);
        }

        /// <summary>
        /// Checks every installed NeoForge client against its server's mod list. The first pass
        /// marks the installed clients as checking and clears flags of clients that are no longer
        /// installed. The second pass checks them one at a time and redraws the rows after each.
        /// </summary>
        private async Task CheckClientInstallationsAndModsAsync()
        {
            if (_helper is null || _minecraftServers.Count == 0)
                return;
            // Each call overtakes earlier ones. After every await, an older call sees a newer
            // generation and returns without touching the flags.
            int generation = ++_clientModsCheckGeneration;
            foreach (var server in _minecraftServers.Where(s => s.Type == "NeoForge"))
            {
                string directory = _helper.ObtenerDirectorioCliente(server.Type, server.Name);
                // A removed client can't be out of date, so every flag for it is dropped.
                if (!_helper.ClienteVersionInstalado(directory, GetClientVersionId(server)))
                {
                    _clientModsOutOfDate.Remove(server.Name);
                    _clientModsChecking.Remove(server.Name);
                    _clientModsCheckErrors.Remove(server.Name);
                    continue;
                }
                _clientModsChecking.Add(server.Name);
                _clientModsCheckErrors.Remove(server.Name);
            }
            RefreshClientRowActions();

            foreach (var server in _minecraftServers.Where(s => s.Type == "NeoForge"))
            {
                if (generation != _clientModsCheckGeneration)
                    return;
                string directory = _helper.ObtenerDirectorioCliente(server.Type, server.Name);
                if (!_helper.ClienteVersionInstalado(directory, GetClientVersionId(server)))
                    continue;
                try
                {
                    // IsCurrent tells whether the local mods already match the server's list.
                    var check = await new ServerModSyncService(_serverApi)
                        .CheckAsync(server.Name, directory);
                    if (generation != _clientModsCheckGeneration)
                        return;
                    if (check.IsCurrent)
                        _clientModsOutOfDate.Remove(server.Name);
                    else
                        _clientModsOutOfDate.Add(server.Name);
                }
                catch (Exception ex)
                {
                    if (generation != _clientModsCheckGeneration)
                        return;
                    // A failed check counts as out of date, so the next press tries a sync, which
                    // also clears the error when it succeeds.
                    _clientModsOutOfDate.Add(server.Name);
                    _clientModsCheckErrors[server.Name] = ex.Message;
                }
                finally
                {
                    // Only the current generation removes the checking mark, because a newer call
                    // may already have added it again.
                    if (generation == _clientModsCheckGeneration)
                    {
                        _clientModsChecking.Remove(server.Name);
                        RefreshClientRowActions();
                    }
                }
            }
            // Afterwards the status line explains the selected NeoForge server. An error comes
            // first, then out-of-date, then running, and last the "will start the server" hint.
            if (generation == _clientModsCheckGeneration && _selectedClientServer is { Type: "NeoForge" } selected)
            {
                if (_clientModsCheckErrors.TryGetValue(selected.Name, out var error))
                    ClientProfileStatusText.Text = "No se pudo comprobar si los mods están sincronizados: " + error;
                else if (_clientModsOutOfDate.Contains(selected.Name))
                    ClientProfileStatusText.Text = "Los mods de este cliente no coinciden con los del servidor. Pulsa «Actualizar» para sincronizarlos.";
                else if (selected.RuntimeState == "Running")
                    ClientProfileStatusText.Text = "El cliente y los mods coinciden con el servidor.";
                else ClientProfileStatusText.Text = "El cliente está listo, pero el servidor está "
                    + (selected.StateSummary.Split('·').Skip(1).FirstOrDefault()?.Trim() ?? selected.RuntimeState)
                    + ". Al pulsar «Iniciar servidor» se arrancará antes de abrir Minecraft.";
            }
        }

        /// <summary>
        /// Visible only when this row's client is installed, so there is always a client to remove.
        /// </summary>
        private void ClientRowDeleteButton_Loaded(object sender, RoutedEventArgs e)
        {
            MinecraftServerDto server;
            if (sender is not Button button
                || (server = button.DataContext as MinecraftServerDto) is null
                || _helper is null)
                return;
            bool supported = server.Type is "Vanilla" or "Paper"
                             || (server.Type == "NeoForge" && !string.IsNullOrWhiteSpace(server.DistributionVersion));
            string? directory = supported ? _helper.ObtenerDirectorioCliente(server.Type, server.Name) : null;
            bool installed = supported && directory is not null
                             && _helper.ClienteVersionInstalado(directory, GetClientVersionId(server));
            button.Visibility = installed ? Visibility.Visible : Visibility.Collapsed;
            button.IsEnabled = !_clientOperationRunning;
        }

        /// <summary>
        /// Redraws only the rows that are realised. ContainerFromItem returns null for virtualised
        /// rows, and their Loaded handlers draw them when they appear. The buttons are found by
        /// Tag: "start" for the action button and "delete" for the remove button.
        /// </summary>
        private void RefreshClientRowActions()
        {
            if (_helper is null)
                return;
            foreach (var server in _minecraftServers)
            {
                var container = ClientServerCombo.ContainerFromItem(server);
                if (container is null)
                    continue;
                bool supported = server.Type is "Vanilla" or "Paper"
                                 || (server.Type == "NeoForge" && !string.IsNullOrWhiteSpace(server.DistributionVersion));
                string? directory = supported ? _helper.ObtenerDirectorioCliente(server.Type, server.Name) : null;
                bool installed = supported && directory is not null
                                 && _helper.ClienteVersionInstalado(directory, GetClientVersionId(server));
                foreach (var button in FindVisualChildren<Button>(container))
                {
                    if (button.Tag as string == "start")
                    {
                        SetClientActionButton(button, server, supported, installed);
                    }
                    else if (button.Tag as string == "delete")
                    {
                        button.Visibility = installed ? Visibility.Visible : Visibility.Collapsed;
                        button.IsEnabled = !_clientOperationRunning;
                    }
                }
            }
        }

        /// <summary>
        /// Walks the visual tree depth-first, returning each match before its descendants. Results
        /// are produced lazily, so the walk happens only as the caller enumerates.
        /// </summary>
        private static IEnumerable<T> FindVisualChildren<T>(DependencyObject parent)
            where T : DependencyObject
        {
            int count = Microsoft.UI.Xaml.Media.VisualTreeHelper.GetChildrenCount(parent);
            for (int index = 0; index < count; index++)
            {
                var child = Microsoft.UI.Xaml.Media.VisualTreeHelper.GetChild(parent, index);
                if (child is T match)
                    yield return match;
                foreach (var descendant in FindVisualChildren<T>(child))
                    yield return descendant;
            }
        }

        /// <summary>
        /// Selects the row first, so RemoveSelectedClientAsync targets this row's server.
        /// </summary>
        private async void ClientRowDeleteButton_Click(object sender, RoutedEventArgs e)
        {
            if (_clientOperationRunning)
                return;
            SelectClientServerFromRow(sender);
            await RemoveSelectedClientAsync();
        }

        /// <summary>
        /// Deletes the installed client version of the selected server after confirmation. Worlds
        /// and settings are kept by the helper. If nothing is installed, it only redraws the panel.
        /// </summary>
        private async Task RemoveSelectedClientAsync()
        {
            var server = _selectedClientServer;
            if (server is null || _clientOperationRunning || _helper is null)
                return;
            string directory = _helper.ObtenerDirectorioCliente(server.Type, server.Name);
            string version = GetClientVersionId(server);
            if (!_helper.ClienteVersionInstalado(directory, version))
            {
                ClientProfileStatusText.Text = "No hay un cliente instalado para eliminar.";
                ClientServerCombo_SelectionChanged(ClientServerCombo, null);
                return;
            }
            var confirmation = new ContentDialog
            {
                Title = "Eliminar cliente Minecraft",
                Content = $"Se eliminarán los archivos de la versión {version} del cliente de {server.Name}. Los mundos y ajustes personales se conservarán.",
                PrimaryButtonText = "Eliminar cliente",
                CloseButtonText = "Cancelar",
                DefaultButton = ContentDialogButton.Close,
                XamlRoot = XamlRoot,
            };
            if (await confirmation.ShowAsync() != ContentDialogResult.Primary)
                return;
            try
            {
                // EliminarClienteVersion reports whether any files were found, which picks the
                // message below.
                bool removed = _helper.EliminarClienteVersion(directory, version);
                ClientProfileStatusText.Text = removed
                    ? $"Se eliminó el cliente de {server.Name}. Sus mundos y ajustes se conservaron."
                    : "No se encontraron archivos de cliente para eliminar.";
                TXT_Progreso.Text = ClientProfileStatusText.Text;
            }
            catch (Exception ex)
            {
                ClientProfileStatusText.Text = "No se pudo eliminar el cliente: " + ex.Message;
            }
            finally
            {
                // Always redrawn, so the row switches back to "Instalar" after a removal.
                ClientServerCombo_SelectionChanged(ClientServerCombo, null);
                RefreshClientRowActions();
            }
        }

        /// <summary>
        /// Saves the options for the selected server. The address is validated only when
        /// auto-connect is on.
        /// </summary>
        private async void SaveClientProfileButton_Click(object sender, RoutedEventArgs e)
        {
            var server = _selectedClientServer;
            if (server is not { Type: "Vanilla" or "NeoForge" or "Paper" })
                return;
            var profile = ReadClientProfileOptions();
            string addressError;
            if (profile.AutoConnect && !TryParseServerAddress(profile.ServerAddress, server.Port,
                    out _, out _, out addressError))
            {
                ClientProfileStatusText.Text = addressError;
                return;
            }
            await SaveClientProfileAsync(server, profile);
            ClientProfileStatusText.Text =
                $"Opciones guardadas para {server.Name}. El jugador es {Session.Usuario?.Gamertag ?? "tu gamertag"}.";
        }

        /// <summary>
        /// Builds a profile from the controls. An empty NumberBox (NaN) becomes 4096 MB, and a
        /// fraction is dropped by the cast. ClientLoaderVersion comes from the stored profile
        /// because no control edits it.
        /// </summary>
        private ClientLaunchProfile ReadClientProfileOptions() => new()
        {
            FullScreen = ClientFullscreenSwitch.IsOn,
            AutoConnect = ClientAutoConnectSwitch.IsOn,
            MaximumRamMb = double.IsFinite(ClientMemoryBox.Value) ? (int)ClientMemoryBox.Value : 4096,
            ServerAddress = ClientServerAddressBox.Text?.Trim() ?? string.Empty,
            ClientLoaderVersion = _selectedClientServer is null ? string.Empty : GetClientProfile(_selectedClientServer).ClientLoaderVersion
        };

        /// <summary>
        /// Example: NeoForge with distribution 21.1.77 gives "neoforge-21.1.77". Vanilla or Paper
        /// with saved loader 20.4.1 gives "neoforge-20.4.1". Without a saved loader it gives
        /// "neoforge-skin-pending-1.21.1" for Minecraft 1.21.1.
        /// </summary>
        private string GetClientVersionId(MinecraftServerDto server)
        {
            // A NeoForge server's distribution version is authoritative.
            if (server.Type == "NeoForge")
                return "neoforge-" + server.DistributionVersion;
            string? loaderVersion = GetClientProfile(server).ClientLoaderVersion;
            return string.IsNullOrWhiteSpace(loaderVersion)
                ? "neoforge-skin-pending-" + server.MinecraftVersion
                : "neoforge-" + loaderVersion;
        }

        /// <summary>
        /// Stores the profile under the full key and rewrites the whole file, indented. The folder
        /// is created first. IO errors propagate to the caller.
        /// </summary>
        private async Task SaveClientProfileAsync(MinecraftServerDto server, ClientLaunchProfile profile)
        {
            string key = GetClientProfileKey(server);
            _clientProfiles[key] = profile;
            Directory.CreateDirectory(Path.GetDirectoryName(_clientProfilesPath)!);
            await File.WriteAllTextAsync(_clientProfilesPath, JsonSerializer.Serialize(
                _clientProfiles,
                new JsonSerializerOptions { WriteIndented = true }));
        }

        // Supports normal hostnames, IPv4 or bracketed IPv6 endpoints. An omitted
        // port uses the selected server's port.
        private static bool TryParseServerAddress(string? address, int defaultPort,
            out string host, out int port, out string error)
        {
            // The outputs are set first, so they hold defined values on every false return.
            host = string.Empty;
            port = defaultPort;
            error = string.Empty;
            address = address?.Trim() ?? string.Empty;
            if (string.IsNullOrWhiteSpace(address))
            {
                error = "Escribe el dominio o la dirección IP del servidor.";
                return false;
            }
            // Bracketed form: "[::1]:25570" gives host "::1" and port 25570, "[::1]" keeps the
            // default port, and "[::1" without the closing bracket fails.
            if (address.StartsWith("[", StringComparison.Ordinal))
            {
                int close = address.IndexOf(']');
                if (close < 0)
                {
                    error = "La dirección IPv6 debe usar el formato [dirección]:puerto.";
                    return false;
                }
                host = address[1..close];
                string suffix = address[(close + 1)..];
                // Anything after the bracket must be ':' plus an integer, so "[::1]x" and
                // "[::1]:abc" both fail.
                if (!string.IsNullOrEmpty(suffix) && (!suffix.StartsWith(":")
                    || !int.TryParse(suffix[1..], out port)))
                {
                    error = "El puerto debe ser un número entre 1 y 65535.";
                    return false;
                }
            }
            else
            {
                // Exactly one colon splits host and port: "mc.local:25570" gives port 25570. A
                // bare IPv6 address like "::1" has several colons, so it is kept whole as the host
                // with the default port.
                int separator = address.LastIndexOf(':');
                if (separator > 0 && address.IndexOf(':') == separator)
                {
                    host = address[..separator].Trim();
                    if (!int.TryParse(address[(separator + 1)..], out port))
                    {
                        error = "El puerto debe ser un número entre 1 y 65535.";
                        return false;
                    }
                }
                else
                {
                    host = address;
                }
            }
            // The range check also catches parsed values: "host:70000" and "host:0" both fail
            // here.
            if (string.IsNullOrWhiteSpace(host) || port is < 1 or > 65535)
            {
                error = "Indica un dominio válido y un puerto entre 1 y 65535.";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only NeoForge servers sync mods; other types return true at once. Progress messages go
        /// to TXT_Progreso. Failures are turned into a false result and never thrown.
        /// </summary>
        private async Task<bool> SyncServerModsToClientAsync(MinecraftServerDto server,
            string gameDirectory, bool requireCompleteSync = false)
        {
            if (server.Type != "NeoForge")
                return true;
            try
            {
                var sync = new ServerModSyncService(_serverApi);
                var result = await sync.SyncAsync(server.Name, gameDirectory, message => TXT_Progreso.Text = message);
                string summary = $"Mods sincronizados: {result.Added} añadidos, {result.Updated} actualizados y {result.Removed} quitados.";
                // JARs the sync kept because they were changed by hand are reported separately.
                if (result.Preserved > 0)
                    summary += $" Se conservaron {result.Preserved} JAR modificados manualmente.";
                TXT_Progreso.Text = summary;
                ClientProfileStatusText.Text = summary;
                return true;
            }
            catch (Exception ex)
            {
                TXT_Progreso.Text = "No se pudieron sincronizar los mods del servidor: " + ex.Message;
                ClientProfileStatusText.Text = TXT_Progreso.Text;
                return false;
            }
        }

        /// <summary>
        /// Looks up CustomSkinLoader for the server's Minecraft version and NeoForge. It downloads
        /// the first available JAR into the client, then copies the active skin under the offline
        /// player name and writes the loader's config. Any failure throws to the install or launch
        /// caller.
        /// </summary>
        private async Task InstallCustomSkinLoaderAsync(MinecraftServerDto server, string gameDirectory)
        {
            ClientProfileStatusText.Text =
                $"Preparando CustomSkinLoader para Minecraft {server.MinecraftVersion}…";
            // The fixed number 286924 is passed unchanged to both calls. The JsonDocument is
            // disposed when the method ends.
            using var files = await _serverApi.GetCurseForgeNeoForgeFilesAsync(
                286924,
                server.MinecraftVersion);
            if (!files.RootElement.TryGetProperty("data", out var fileList) || fileList.ValueKind != JsonValueKind.Array)
                throw new InvalidDataException("CurseForge no devolvió versiones de CustomSkinLoader.");
            // Keeps files whose isAvailable is missing or anything other than false, and takes the
            // first one whose fileName ends in ".jar".
            var compatibleFile = fileList.EnumerateArray()
                .Where(file => !file.TryGetProperty("isAvailable", out var available)
                               || available.ValueKind != JsonValueKind.False)
                .FirstOrDefault(file => file.TryGetProperty("fileName", out var name)
                                        && name.GetString() is { } fileName
                                        && fileName.EndsWith(".jar", StringComparison.OrdinalIgnoreCase));
            // When no file matches, FirstOrDefault yields a default JsonElement, whose ValueKind
            // is Undefined, so this check throws.
            if (compatibleFile.ValueKind != JsonValueKind.Object
                || !compatibleFile.TryGetProperty("id", out var idElement)
                || !idElement.TryGetInt64(out long fileId))
                throw new InvalidOperationException(
                    $"CurseForge no ofrece CustomSkinLoader compatible con Minecraft {server.MinecraftVersion} y NeoForge.");
            string? sha1 = null;
            // Takes the value of the first hash entry whose algo is 1. It stays null when no such
            // entry exists, and null is then passed on to the download.
            if (compatibleFile.TryGetProperty("hashes", out var hashes) && hashes.ValueKind == JsonValueKind.Array)
            {
                foreach (var hash in hashes.EnumerateArray())
                {
                    if (hash.TryGetProperty("algo", out var algo) && algo.TryGetInt32(out int algorithm)
                        && algorithm == 1 && hash.TryGetProperty("value", out var value))
                    {
                        sha1 = value.GetString();
                        break;
                    }
                }
            }
            await _serverApi.DownloadCurseForgeModToClientAsync(
                286924,
                fileId, server.MinecraftVersion, gameDirectory, sha1);
            // Must come before the copy below, which reads the active PNG.
            await EnsureActiveSkinFileAsync();
            string playerName = MinecraftLauncherHelper.GetOfflineMinecraftUsername();
            string loaderDirectory = Path.Combine(gameDirectory, "CustomSkinLoader");
            string localSkinDirectory = Path.Combine(loaderDirectory, "LocalSkin", "skins");
            Directory.CreateDirectory(localSkinDirectory);
            CopySkinIfChanged(_activeSkinPath, Path.Combine(localSkinDirectory, playerName + ".png"));
            ConfigureCustomSkinLoader(Path.Combine(loaderDirectory, "CustomSkinLoader.json"));
            ClientProfileStatusText.Text =
                $"Skin configurada para {playerName}. CustomSkinLoader la cargará al iniciar Minecraft.";
        }

        /// <summary>
        /// Returns at once when the active PNG exists. Otherwise it downloads the first gallery
        /// skin into that path, throwing when the gallery is empty.
        /// </summary>
        private async Task EnsureActiveSkinFileAsync()
        {
            if (File.Exists(_activeSkinPath))
                return;
            if (_skins.Count == 0)
                CargarSkins();
            if (_skins.Count == 0)
                throw new InvalidOperationException("No hay skins disponibles para usar como skin predeterminada.");
            Directory.CreateDirectory(Path.GetDirectoryName(_activeSkinPath)!);
            using var client = new HttpClient();
            byte[] bytes = await client.GetByteArrayAsync(_skins[0]);
            await File.WriteAllBytesAsync(_activeSkinPath, bytes);
        }

        /// <summary>
        /// Replaces the destination only when its length or SHA-256 hash differs from the source.
        /// This avoids rewriting a skin file while Minecraft holds it open.
        /// </summary>
        private static void CopySkinIfChanged(string sourcePath, string destinationPath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(destinationPath)!);
            try
            {
                if (File.Exists(destinationPath))
                {
                    using var source = File.Open(sourcePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
                    using var destination = File.Open(destinationPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
                    // Both hashes are read from streams opened with shared access, so a file
                    // Minecraft has open can still be compared.
                    if (source.Length == destination.Length
                        && System.Security.Cryptography.CryptographicOperations.FixedTimeEquals(
                            System.Security.Cryptography.SHA256.HashData(source),
                            System.Security.Cryptography.SHA256.HashData(destination)))
                        return;
                }
                // Copy to a sibling first, then replace. If Minecraft has the PNG open, writing
                // the visible file directly creates a locked or truncated skin file.
                string temporaryPath = destinationPath + "." + Guid.NewGuid().ToString("N") + ".tmp";
                try
                {
                    File.Copy(sourcePath, temporaryPath);
                    File.Move(temporaryPath, destinationPath, true);
                }
                finally
                {
                    // Removes the temporary copy when the move did not happen, so failed attempts
                    // leave no files behind.
                    if (File.Exists(temporaryPath))
                        File.Delete(temporaryPath);
                }
            }
            catch (IOException error)
            {
                // Any IOException, from comparing, copying or moving, is rethrown with a message
                // asking the user to close Minecraft. The original error is kept as the inner
                // exception.
                throw new IOException(
                    "No se pudo actualizar el archivo de skin porque Minecraft lo está usando. Cierra las ventanas de Minecraft abiertas y vuelve a iniciar el cliente.",
                    error);
            }
        }

        // Merge with any existing CustomSkinLoader JSON instead of replacing the whole file.
        private static void ConfigureCustomSkinLoader(string configPath)
        {
            // {USERNAME} is expanded by the loader. The skin path must match the LocalSkin/skins
            // folder that InstallCustomSkinLoaderAsync and BT_AplicarSkin_Click copy into.
            var localProfile = new Newtonsoft.Json.Linq.JObject
            {
                ["name"] = "LocalSkin",
                ["type"] = "Legacy",
                ["checkPNG"] = false,
                ["skin"] = "LocalSkin/skins/{USERNAME}.png",
                ["model"] = "auto",
                ["cape"] = "LocalSkin/capes/{USERNAME}.png",
                ["elytra"] = "LocalSkin/elytras/{USERNAME}.png"
            };
            Newtonsoft.Json.Linq.JObject root;
            if (File.Exists(configPath))
            {
                // An unreadable or malformed config is replaced by an empty object, which drops
                // the other settings it held.
                try { root = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(configPath)); }
                catch { root = new(); }
            }
            else root = new();
            // A missing loadlist, or one that is not an array, is replaced by a new empty array.
            if (root["loadlist"] is not Newtonsoft.Json.Linq.JArray loadList)
            {
                loadList = new();
                root["loadlist"] = loadList;
            }
            // Removes every earlier LocalSkin entry, compared case-insensitively. It iterates
            // backwards so removals don't shift the indices still to be visited.
            for (int index = loadList.Count - 1; index >= 0; index--)
                if (string.Equals(loadList[index]?["name"]?.ToString(), "LocalSkin", StringComparison.OrdinalIgnoreCase))
                    loadList.RemoveAt(index);
            // Put LocalSkin first so that its PNG overrides any online profile returned for
            // the player's username.
            loadList.Insert(0, localProfile);
            // ??= only fills keys that are missing or null, so values already in the file are
            // kept.
            root["version"] ??= "15.1";
            root["enableDynamicSkull"] ??= true;
            root["enableTransparentSkin"] ??= true;
            root["ignoreHttpsCertificate"] ??= false;
            root["forceLoadAllTextures"] ??= false;
            root["enableCape"] ??= true;
            root["threadPoolSize"] ??= 1;
            root["cacheExpiry"] ??= 30;
            root["enableUpdateSkull"] ??= false;
            root["enableLocalProfileCache"] ??= false;
            root["enableCacheAutoClean"] ??= false;

            Directory.CreateDirectory(Path.GetDirectoryName(configPath)!);
            File.WriteAllText(configPath, root.ToString(Newtonsoft.Json.Formatting.Indented));
        }

        /// <summary>
        /// Launches the installed client. It validates the address when auto-connect is on, syncs
        /// NeoForge mods, reinstalls the skin loader and skin, and then waits for the game process
        /// to exit. The client list stays disabled for the whole session.
        /// </summary>
        private async Task IniciarMinecraftAsync(MinecraftServerDto server, ClientLaunchProfile profile)
        {
            _clientOperationRunning = true;
            ClientServerCombo.IsEnabled = false;
            PR_Spinner.IsActive = true;
            PB_Instalacion.Visibility = Visibility.Visible;
            PB_Instalacion.IsIndeterminate = true;
            string version = GetClientVersionId(server);
            string? serverIp = null;
            int serverPort = server.Port;
            string addressError;
            // The early return is reached before the try, so the finally block below doesn't run.
            // The lock is therefore released by hand here.
            if (profile.AutoConnect && !TryParseServerAddress(profile.ServerAddress, server.Port,
                out serverIp, out serverPort, out addressError))
            {
                TXT_Progreso.Text = addressError;
                ClientProfileStatusText.Text = addressError;
                _clientOperationRunning = false;
                ClientServerCombo.IsEnabled = true;
                ClientServerCombo_SelectionChanged(ClientServerCombo, null);
                return;
            }
            TXT_Progreso.Text = profile.AutoConnect
                ? $"Iniciando Minecraft {version} y conectando a {serverIp}:{serverPort}…"
                : $"Iniciando Minecraft {version} sin conexión automática…";
            string? launchError = null;
            try
            {
                string gameDirectory = _helper!.ObtenerDirectorioCliente(server.Type, server.Name);
                bool syncSucceeded = await SyncServerModsToClientAsync(server, gameDirectory);
                // A return inside the try still runs the finally block below. The sync has already
                // written its message.
                if (!syncSucceeded)
                {
                    return;
                }
                await InstallCustomSkinLoaderAsync(server, gameDirectory);
                // The process handle is disposed after the game exits.
                using var process = await _helper.LanzarClienteAsync(
                    version, profile.FullScreen, profile.MaximumRamMb, serverIp, serverPort, gameDirectory);
                TXT_Progreso.Text = profile.AutoConnect
                    ? $"Minecraft {version} se inició y solicitó conexión a {serverIp}:{serverPort}."
                    : $"Minecraft {version} se inició. Elige un servidor desde el menú del juego.";
                // The page waits here for as long as the game runs, and the client operation lock
                // stays set meanwhile.
                await process.WaitForExitAsync();
                TXT_Progreso.Text = $"Minecraft {version} se ha cerrado.";
            }
            catch (Exception ex)
            {
                launchError = ex.Message;
                TXT_Progreso.Text = $"No se pudo iniciar Minecraft {version}: {ex.Message}";
                ClientProfileStatusText.Text = "No se pudo iniciar el cliente: " + ex.Message;
            }
            finally
            {
                PR_Spinner.IsActive = false;
                PB_Instalacion.IsIndeterminate = false;
                PB_Instalacion.Visibility = Visibility.Collapsed;
                _clientOperationRunning = false;
                ClientServerCombo.IsEnabled = true;
                ClientServerCombo_SelectionChanged(ClientServerCombo, null);
                // Written again because the selection handler above rewrote both texts with the
                // install state.
                if (launchError is not null)
                {
                    TXT_Progreso.Text = $"No se pudo iniciar Minecraft {version}: {launchError}";
                    ClientProfileStatusText.Text = "No se pudo iniciar el cliente: " + launchError;
                }
            }
        }

        /// <summary>
        /// Installs the client in the server's folder. NeoForge servers use their own distribution
        /// version and have their mods synced; Vanilla and Paper use the loader version found by
        /// PrepareSelectedClientAsync. Both paths then install the skin loader, and the profile is
        /// saved only after everything succeeded.
        /// </summary>
        private async Task InstalarMinecraftAsync(MinecraftServerDto server, ClientLaunchProfile profile)
        {
            _clientOperationRunning = true;
            ClientServerCombo.IsEnabled = false;
            PR_Spinner.IsActive = true;
            PB_Instalacion.Visibility = Visibility.Visible;
            PB_Instalacion.IsIndeterminate = true;
            TXT_Progreso.Text = $"Preparando cliente {server.Type} para {server.Name}…";
            string? installError = null;
            try
            {
                if (server.Type == "NeoForge")
                {
                    string gameDirectory = _helper!.ObtenerDirectorioCliente(server.Type, server.Name);
                    await _helper.InstalarClienteNeoForgeAsync(
                        server.MinecraftVersion, server.DistributionVersion,
                        TXT_Progreso, PB_Instalacion, gameDirectory);
                    // A failed sync becomes an exception, so the skin setup and the profile save
                    // are skipped.
                    if (!await SyncServerModsToClientAsync(server, gameDirectory, true))
                        throw new OperationCanceledException("La instalación se canceló antes de sincronizar los mods del servidor.");
                    await InstallCustomSkinLoaderAsync(server, gameDirectory);
                }
                else
                {
                    // Set by PrepareSelectedClientAsync. Without it no client can be built for
                    // Vanilla or Paper.
                    if (string.IsNullOrWhiteSpace(profile.ClientLoaderVersion))
                        throw new InvalidOperationException("No se encontró una versión NeoForge compatible para cargar la skin offline.");
                    string gameDirectory = _helper!.ObtenerDirectorioCliente(server.Type, server.Name);
                    TXT_Progreso.Text = $"Preparando cliente con skins para {server.Type}…";
                    await _helper.InstalarClienteNeoForgeAsync(
                        server.MinecraftVersion, profile.ClientLoaderVersion, TXT_Progreso, PB_Instalacion, gameDirectory);
                    await InstallCustomSkinLoaderAsync(server, gameDirectory);
                }
                await SaveClientProfileAsync(server, profile);
                TXT_Progreso.Text = $"Cliente de {server.Name} preparado con soporte de skin offline. Pulsa «Conectarse» para abrirlo.";
            }
            catch (Exception ex)
            {
                installError = ex.Message;
                TXT_Progreso.Text = "Error instalando el cliente: " + ex.Message;
                ClientProfileStatusText.Text = "No se pudo instalar el cliente " + server.Type + ": " + ex.Message;
            }
            finally
            {
                PR_Spinner.IsActive = false;
                PB_Instalacion.IsIndeterminate = false;
                PB_Instalacion.Visibility = Visibility.Collapsed;
                _clientOperationRunning = false;
                ClientServerCombo.IsEnabled = true;
                ClientServerCombo_SelectionChanged(ClientServerCombo, null);
                RefreshClientRowActions();
                // Repeated after the redraw above, which overwrote both texts.
                if (installError is not null)
                {
                    TXT_Progreso.Text = "Error instalando el cliente: " + installError;
                    ClientProfileStatusText.Text = "No se pudo instalar el cliente " + server.Type + ": " + installError;
                }
            }
        }

        /// <summary>
        /// Draws the active PNG on the active canvas, or clears that canvas when the file is
        /// missing.
        /// </summary>
        private async Task LoadActiveSkinPreviewAsync()
        {
            await LoadSkinBitmapAsync(_activeSkinPath, activePreview: true);
        }

        /// <summary>
        /// Returns true only when a bitmap ended up on the gallery canvas. A missing pending file
        /// returns false at once.
        /// </summary>
        private async Task<bool> LoadPendingSkinPreviewAsync()
        {
            if (!File.Exists(_pendingSkinPath))
                return false;
            await LoadSkinBitmapAsync(_pendingSkinPath, activePreview: false);
            return _skinBitmap is not null;
        }

        /// <summary>
        /// Prefers the skin already copied into this server's client folder, because that is the
        /// file the game loads. If none is there it shows the active PNG. Any error clears the
        /// preview.
        /// </summary>
        private async Task LoadServerSkinPreviewAsync(MinecraftServerDto server)
        {
            try
            {
                string? directory = _helper?.ObtenerDirectorioCliente(server.Type, server.Name);
                string playerName = MinecraftLauncherHelper.GetOfflineMinecraftUsername();
                string? installedSkin = string.IsNullOrWhiteSpace(directory)
                    ? null
                    : Path.Combine(directory, "CustomSkinLoader", "LocalSkin", "skins", playerName + ".png");
                if (!string.IsNullOrWhiteSpace(installedSkin) && File.Exists(installedSkin))
                    await LoadSkinBitmapAsync(installedSkin, activePreview: true);
                else
                    await LoadSkinBitmapAsync(_activeSkinPath, activePreview: true);
            }
            catch
            {
                SetActiveSkinPreview(null);
            }
        }

        /// <summary>
        /// Disposes the previous bitmap before replacing it. Invalidate triggers
        /// ActiveSkinCanvas_Draw, which draws nothing when the value is null.
        /// </summary>
        private void SetActiveSkinPreview(CanvasBitmap? bitmap)
        {
            _activeSkinBitmap?.Dispose();
            _activeSkinBitmap = bitmap;
            ActiveSkinCanvas?.Invalidate();
        }

        /// <summary>
        /// Loads a PNG into the active preview (activePreview true) or the gallery preview (false).
        /// The file is read fully into memory before decoding, so the decode doesn't hold the file
        /// open. Anything other than 64×64, such as an old 64×32 skin, is rejected.
        /// </summary>
        private async Task LoadSkinBitmapAsync(string path, bool activePreview)
        {
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
            {
                if (activePreview)
                    SetActiveSkinPreview(null);
                return;
            }
            try
            {
                var canvas = activePreview ? ActiveSkinCanvas : SkinCanvas;
                byte[] bytes = await File.ReadAllBytesAsync(path);
                using var stream = new InMemoryRandomAccessStream();
                await stream.WriteAsync(bytes.AsBuffer());
                stream.Seek(0);
                // The bitmap is created for the canvas that will draw it.
                var bitmap = await CanvasBitmap.LoadAsync(canvas, stream);
                if (bitmap.SizeInPixels.Width != 64 || bitmap.SizeInPixels.Height != 64)
                {
                    bitmap.Dispose();
                    if (activePreview)
                        SetActiveSkinPreview(null);
                    else
                        ClientProfileStatusText.Text = "La skin guardada ya no es una imagen de 64×64. Elige o carga otra PNG.";
                    return;
                }
                if (activePreview)
                {
                    _activeSkinBitmap?.Dispose();
                    _activeSkinBitmap = bitmap;
                    ActiveSkinCanvas.Invalidate();
                }
                else
                {
                    _skinBitmap?.Dispose();
                    _skinBitmap = bitmap;
                    // Marks a local file as the current choice, so BT_AplicarSkin_Click copies
                    // this file instead of downloading a gallery URL.
                    _pendingSkinLocalPath = path;
                    _selectedSkinUrl = null;
                    SkinCanvas.Invalidate();
                }
            }
            catch (Exception ex)
            {
                if (!activePreview)
                    ClientProfileStatusText.Text = "No se pudo mostrar la skin guardada: " + ex.Message;
            }
        }

        // ── Gallery and preview ─────────────────────────────────────────
        private void CargarSkins()
        {
            // Builds 40 gallery addresses numbered 01 to 40 with two-digit padding, e.g. index 7
            // gives "07".
            for (int index = 1; index <= 40; index++)
                _skins.Add("https://dalletro.example/images/Juegos/Minecraft/Skins/" + index.ToString("D2") + ".png");
        }

        /// <summary>
        /// Picking a gallery skin clears the local path, so applying downloads this URL.
        /// </summary>
        private void MostrarSkinActual()
        {
            if (_skins.Count == 0)
                return;
            string skinUrl = _skins[_indiceActual];
            _selectedSkinUrl = skinUrl;
            _pendingSkinLocalPath = null;
            CargarSkin(skinUrl);
        }

        /// <summary>
        /// A request made while another one is loading is started when that one ends, if its URL
        /// is still the selected one. Download or decode errors leave the previous preview in place.
        /// </summary>
        private async void CargarSkin(string url)
        {
            if (_skinLoadInProgress)
                return;
            _skinLoadInProgress = true;
            try
            {
                using var client = new HttpClient();
                byte[] bytes = await client.GetByteArrayAsync(url);
                using var stream = new InMemoryRandomAccessStream();
                await stream.WriteAsync(bytes.AsBuffer());
                stream.Seek(0);
                var bitmap = await CanvasBitmap.LoadAsync(SkinCanvas, stream);
                if (!string.Equals(_selectedSkinUrl, url, StringComparison.Ordinal))
                {
                    bitmap.Dispose();
                    return;
                }
                _skinBitmap?.Dispose();
                _skinBitmap = bitmap;
                SkinCanvas.Invalidate();
            }
            catch (Exception)
            {
            }
            finally
            {
                _skinLoadInProgress = false;
                if (!string.IsNullOrWhiteSpace(_selectedSkinUrl)
                    && !string.Equals(_selectedSkinUrl, url, StringComparison.Ordinal))
                    CargarSkin(_selectedSkinUrl);
            }
        }

        /// <summary>
        /// Copies the pending local file, or downloads the chosen gallery URL, into a temporary
        /// file. After checking it is 64×64, it replaces the active PNG, keeps a pending copy,
        /// copies it into the selected client's loader folder and refreshes both previews.
        /// </summary>
        private async void BT_AplicarSkin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Staging in a temporary file means an invalid image never replaces the active
                // skin.
                string tempPath = _activeSkinPath + ".tmp";
                Directory.CreateDirectory(Path.GetDirectoryName(_activeSkinPath)!);
                if (!string.IsNullOrWhiteSpace(_pendingSkinLocalPath) && File.Exists(_pendingSkinLocalPath))
                {
                    // A file chosen from disk gets a preview but waits until "Usar
                    // esta skin" is pressed to replace the active file.
                    File.Copy(_pendingSkinLocalPath, tempPath, true);
                }
                else
                {
                    // With no chosen URL, the gallery's current index is used.
                    string skinUrl = _selectedSkinUrl;
                    if (string.IsNullOrWhiteSpace(skinUrl) && _skins.Count > 0)
                        skinUrl = _skins[_indiceActual];
                    if (string.IsNullOrWhiteSpace(skinUrl))
                        throw new InvalidOperationException("Selecciona una skin de la galería o carga una PNG.");

                    using var client = new HttpClient();
                    byte[] skinBytes = await client.GetByteArrayAsync(skinUrl);
                    await File.WriteAllBytesAsync(tempPath, skinBytes);
                }

                // The decoded bitmap is disposed right after the size check, so the temporary file
                // is free for the move below.
                using (var loaded = await CanvasBitmap.LoadAsync(SkinCanvas, tempPath))
                {
                    if (loaded.SizeInPixels.Width != 64 || loaded.SizeInPixels.Height != 64)
                        throw new InvalidDataException("La imagen debe ser una skin PNG de 64×64 píxeles.");
                }

                File.Move(tempPath, _activeSkinPath, overwrite: true);

                // Preserve uploaded images for the next session even after they are applied.
                Directory.CreateDirectory(Path.GetDirectoryName(_pendingSkinPath)!);
                // The applied skin is also kept as the pending file, so the next session shows it
                // in the gallery preview.
                File.Copy(_activeSkinPath, _pendingSkinPath, overwrite: true);

                // Copy whichever skin was just applied to the player's own client directory.
                // CustomSkinLoader only looks there, so a skin stored elsewhere would never be seen.
                if (_selectedClientServer is not null && _helper is not null)
                {
                    string gameDir = _helper.ObtenerDirectorioCliente(_selectedClientServer.Type, _selectedClientServer.Name);
                    string playerName = MinecraftLauncherHelper.GetOfflineMinecraftUsername();
                    string localSkinsDir = Path.Combine(gameDir, "CustomSkinLoader", "LocalSkin", "skins");
                    Directory.CreateDirectory(localSkinsDir);
                    CopySkinIfChanged(_activeSkinPath, Path.Combine(localSkinsDir, playerName + ".png"));
                }
                await LoadSkinBitmapAsync(_activeSkinPath, activePreview: true);
                ActiveSkinCanvas.Invalidate();
                // The gallery choice now points at the active file, so pressing "Usar esta skin"
                // again reapplies the same skin.
                _pendingSkinLocalPath = _activeSkinPath;
                _selectedSkinUrl = null;
                ClientProfileStatusText.Text = "Skin actualizada. La vista previa ya muestra la nueva skin; reinicia Minecraft para verla dentro del juego.";
            }
            catch (Exception ex)
            {
                ClientProfileStatusText.Text = "No se pudo asignar la skin: " + ex.Message;
            }
        }

        /// <summary>
        /// Lets the user pick a PNG, checks it is 64×64, copies it to the pending path through a
        /// temporary file and shows it in the gallery preview. It is not applied until "Usar esta
        /// skin".
        /// </summary>
        private async void BT_CargarSkin_Click(object sender, RoutedEventArgs e)
        {
            var picker = new FileOpenPicker();
            picker.FileTypeFilter.Add(".png");
            // WinRT pickers must be parented to the activated window.
            InitializeWithWindow.Initialize(picker, WindowNative.GetWindowHandle(App.MainAppWindow));

            StorageFile file = await picker.PickSingleFileAsync();
            if (file is null)
                return;

            try
            {
                using var loaded = await CanvasBitmap.LoadAsync(SkinCanvas, file.Path);
                if (loaded.SizeInPixels.Width != 64 || loaded.SizeInPixels.Height != 64)
                {
                    ClientProfileStatusText.Text = "La imagen debe ser una skin PNG de 64×64 píxeles.";
                    return;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(_pendingSkinPath)!);
                // Picking the pending file itself skips the copy, since copying a file onto itself
                // would fail.
                if (!string.Equals(Path.GetFullPath(file.Path), Path.GetFullPath(_pendingSkinPath), StringComparison.OrdinalIgnoreCase))
                {
                    string temporaryPath = _pendingSkinPath + ".tmp";
                    try
                    {
                        File.Copy(file.Path, temporaryPath, true);
                        File.Move(temporaryPath, _pendingSkinPath, true);
                    }
                    finally
                    {
                        if (File.Exists(temporaryPath))
                            File.Delete(temporaryPath);
                    }
                }
                await LoadSkinBitmapAsync(_pendingSkinPath, activePreview: false);
                _pendingSkinLocalPath = _pendingSkinPath;
                _selectedSkinUrl = null;
                ClientProfileStatusText.Text = "Skin cargada y guardada localmente. Pulsa «Usar esta skin» cuando quieras aplicarla al cliente.";
            }
            catch (Exception ex)
            {
                ClientProfileStatusText.Text = "No se pudo abrir la skin: " + ex.Message;
            }
        }

        /// <summary>
        /// Draws the pending or gallery skin.
        /// </summary>
        private void SkinCanvas_Draw(CanvasControl sender, CanvasDrawEventArgs args)
        {
            DrawSkin(sender, args, _skinBitmap);
        }

        /// <summary>
        /// Draws the skin now in use.
        /// </summary>
        private void ActiveSkinCanvas_Draw(CanvasControl sender, CanvasDrawEventArgs args)
        {
            DrawSkin(sender, args, _activeSkinBitmap);
        }

        /// <summary>
        /// Draws a front view of a 64×64 skin, 16 skin pixels wide and 32 tall, centred on the
        /// canvas. Nothing is drawn when there is no bitmap.
        /// </summary>
        private static void DrawSkin(CanvasControl sender, CanvasDrawEventArgs args, CanvasBitmap? skinBitmap)
        {
            var ds = args.DrawingSession;
            var bitmap = skinBitmap;

            if (bitmap == null)
                return;
            // The 20 and 36 divisors leave a two-pixel margin around the figure. For SkinCanvas
            // (120×216), px = min(6, 6) = 6, the figure is 96×192 and it starts at (12, 12). For
            // ActiveSkinCanvas (100×180), px = 5, the figure is 80×160 and it starts at (10, 10).
            float px = (float)Math.Min(
                sender.ActualWidth / 20.0,
                sender.ActualHeight / 36.0
            );

            float startX = (float)((sender.ActualWidth - (16 * px)) / 2);
            float startY = (float)((sender.ActualHeight - (32 * px)) / 2);

            // Nearest-neighbour scaling keeps each skin pixel a sharp square.
            void DrawBodyPart(double sx, double sy, double sw, double sh, float dx, float dy, float dw, float dh) =>
                ds.DrawImage(bitmap,
                    new Windows.Foundation.Rect(dx, dy, dw, dh),
                    new Windows.Foundation.Rect(sx, sy, sw, sh),
                    1f,
                    CanvasImageInterpolation.NearestNeighbor);

            // Each body part is drawn twice at the same place: first the base region, then the
            // overlay region over it. Lines draw the legs at y+20, the arms at the edges and the
            // torso at y+8, then the head at the top.
            DrawBodyPart(4, 20, 4, 12, startX + 4 * px, startY + 20 * px, 4 * px, 12 * px);
            DrawBodyPart(20, 52, 4, 12, startX + 8 * px, startY + 20 * px, 4 * px, 12 * px);
            DrawBodyPart(4, 36, 4, 12, startX + 4 * px, startY + 20 * px, 4 * px, 12 * px);
            DrawBodyPart(4, 52, 4, 12, startX + 8 * px, startY + 20 * px, 4 * px, 12 * px);
            DrawBodyPart(44, 20, 4, 12, startX, startY + 8 * px, 4 * px, 12 * px);
            DrawBodyPart(44, 36, 4, 12, startX, startY + 8 * px, 4 * px, 12 * px);
            DrawBodyPart(20, 20, 8, 12, startX + 4 * px, startY + 8 * px, 8 * px, 12 * px);
            DrawBodyPart(20, 36, 8, 12, startX + 4 * px, startY + 8 * px, 8 * px, 12 * px);
            DrawBodyPart(36, 52, 4, 12, startX + 12 * px, startY + 8 * px, 4 * px, 12 * px);
            DrawBodyPart(52, 52, 4, 12, startX + 12 * px, startY + 8 * px, 4 * px, 12 * px);
            DrawBodyPart(8, 8, 8, 8, startX + 4 * px, startY, 8 * px, 8 * px);
            DrawBodyPart(40, 8, 8, 8, startX + 4 * px, startY, 8 * px, 8 * px);
        }

        /// <summary>
        /// Wraps around: from index 0 with 40 skins, (0 − 1 + 40) % 40 = 39.
        /// </summary>
        private void BT_SkinAnterior_Click(object sender, RoutedEventArgs e)
        {
            if (_skins.Count == 0) return;
            _indiceActual = (_indiceActual - 1 + _skins.Count) % _skins.Count;
            MostrarSkinActual();
        }

        private void BT_SkinSiguiente_Click(object sender, RoutedEventArgs e)
        {
            if (_skins.Count == 0) return;
            // Wraps around: from index 39, (39 + 1) % 40 = 0.
            _indiceActual = (_indiceActual + 1) % _skins.Count;
            MostrarSkinActual();
        }

        private void SkinBorder_Tapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            // Works only for a Border whose child Image has a BitmapImage source. The image's
            // address becomes the selected gallery URL.
            if (sender is Border border && border.Child is Image image
                && image.Source is BitmapImage bitmap)
            {
                _selectedSkinUrl = bitmap.UriSource.ToString();
                MostrarSkinSeleccionada(_selectedSkinUrl);
            }
        }

        private void MostrarSkinSeleccionada(string skinUrl)
        {
        }

        private void SkinBorder_PointerEntered(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            // Hover highlight; PointerExited restores the gray border.
            if (sender is Border border)
                border.BorderBrush = new Microsoft.UI.Xaml.Media.SolidColorBrush(Microsoft.UI.Colors.LimeGreen);
        }

        private void SkinBorder_PointerExited(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            if (sender is Border border)
                border.BorderBrush = new Microsoft.UI.Xaml.Media.SolidColorBrush(Microsoft.UI.Colors.Gray);
        }

        // ── Helper state ───────────────────────────────────────────────
        private MinecraftLauncherHelper? _helper;
        /// <summary>
        /// True while a client install, launch, sync or server start runs. Row buttons and
        /// PrepareSelectedClientAsync refuse new work while it is set.
        /// </summary>
        private bool _clientOperationRunning;
        /// <summary>
        /// Set only through SetServerOperation. It blocks type switching and keeps Create and EULA
        /// acceptance disabled.
        /// </summary>
        private bool _serverOperationRunning;
        /// <summary>
        /// Name of the server selected in the server tab. It is the target of EULA acceptance and
        /// the fallback for start and stop.
        /// </summary>
        private string? _activeServerName;
        /// <summary>
        /// Incremented by each CheckClientInstallationsAndModsAsync call, so older calls can see
        /// they have been overtaken.
        /// </summary>
        private int _clientModsCheckGeneration;
        /// <summary>
        /// Incremented by each tutorial load, so an older load skips setting the WebView source.
        /// </summary>
        private int _tutorialRequestId;
        /// <summary>
        /// Mirrors ClientServerCombo's selection; set only in its SelectionChanged handler.
        /// </summary>
        private MinecraftServerDto? _selectedClientServer;
        /// <summary>
        /// Bitmap of the gallery canvas. It is disposed whenever it is replaced.
        /// </summary>
        private CanvasBitmap? _skinBitmap;
        private CanvasBitmap? _activeSkinBitmap;
        /// <summary>
        /// At most one of this and _pendingSkinLocalPath decides what BT_AplicarSkin_Click applies;
        /// setting one clears the other.
        /// </summary>
        private string? _selectedSkinUrl;
        private string? _pendingSkinLocalPath;
        /// <summary>
        /// Guards CargarSkin, so only one gallery download runs at a time.
        /// </summary>
        private bool _skinLoadInProgress;

        /// <summary>
        /// One saved set of launch options, serialised with System.Text.Json. Property names are
        /// the JSON keys, so renaming one makes existing files lose that value. A server without a
        /// saved profile gets these defaults: auto-connect on, 4096 MB and no fullscreen.
        /// </summary>
        private sealed class ClientLaunchProfile
        {
            public string ClientLoaderVersion { get; set; } = string.Empty;
            public bool FullScreen { get; set; } = false;
            public bool AutoConnect { get; set; } = true;
            public int MaximumRamMb { get; set; } = 4096;
            public string ServerAddress { get; set; } = string.Empty;
        }
    }
}
