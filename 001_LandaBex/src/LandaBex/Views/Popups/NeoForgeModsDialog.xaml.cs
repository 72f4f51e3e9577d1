/*
 * Searches an online mod catalogue for the server's game version, lists a chosen mod's compatible
 * files, and installs one file with its transitively required dependencies, first on the server
 * and then into the local client folder. A second tab lists the server's mod files and compares
 * each with the client copy by SHA-256; from there the user can delete mods with their dependants
 * or run a client sync. Every long operation goes through SetLoading, whose _loading flag disables
 * the inputs and makes overlapping calls return early, so reloads must come after
 * SetLoading(false). Catalogue rows are marked installed by matching against the current server
 * list, so the marks are recomputed whenever that list reloads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Tasks;
using LandaBex.Services.Api;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Media;
using Windows.System;
using System.Runtime.ExceptionServices;
using WinIU3_Dalletro_Launcher.Services.Info;

namespace LandaBex.Views.Popups;

public sealed partial class NeoForgeModsDialog : ContentDialog
{
    /// <summary>
    /// Catalogue search row bound by the mods list; its brushes and badge visibility are computed
    /// from IsInstalledOnServer, so they only change on screen when SetInstalledStatus raises
    /// notifications for them.
    /// </summary>
    private sealed class CurseForgeModItem : INotifyPropertyChanged
    {
        public int Id { get; init; }
        public string Name { get; init; } = string.Empty;
        public string Summary { get; init; } = string.Empty;
        public string? IconUrl { get; init; }
        public string Slug { get; init; } = string.Empty;
        private bool _isInstalledOnServer;
        public bool IsInstalledOnServer
        {
            get => _isInstalledOnServer;
            private set => _isInstalledOnServer = value;
        }
        /// <summary>
        /// A new brush is created on every read; the row template rebinds it after each
        /// SetInstalledStatus notification.
        /// </summary>
        public Brush RowBackground => new SolidColorBrush(IsInstalledOnServer ? Colors.DarkGreen : Colors.Transparent);
        public Brush NameForeground => new SolidColorBrush(IsInstalledOnServer ? Colors.LightGreen : Colors.White);
        public string InstalledStatusText => "Ya está instalado en este servidor";
        public string InstalledBadgeText => "Instalado";
        public Brush InstalledBadgeBackground => new SolidColorBrush(ColorHelper.FromArgb(255, 38, 125, 56));
        public Microsoft.UI.Xaml.Visibility InstalledBadgeVisibility => IsInstalledOnServer
            ? Microsoft.UI.Xaml.Visibility.Visible
            : Microsoft.UI.Xaml.Visibility.Collapsed;
        /// <summary>
        /// Raises notifications for the flag and every property derived from it, since the computed
        /// getters raise none of their own; leaving one out would keep that binding on its old
        /// value.
        /// </summary>
        public void SetInstalledStatus(bool installed)
        {
            IsInstalledOnServer = installed;
            OnPropertyChanged(nameof(IsInstalledOnServer));
            OnPropertyChanged(nameof(RowBackground));
            OnPropertyChanged(nameof(NameForeground));
            OnPropertyChanged(nameof(InstalledBadgeVisibility));
            OnPropertyChanged(nameof(InstalledStatusText));
            OnPropertyChanged(nameof(InstalledBadgeText));
            OnPropertyChanged(nameof(InstalledBadgeBackground));
        }
        public event PropertyChangedEventHandler? PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string? propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    /// <summary>
    /// One downloadable file of a catalogue mod: ModId is the owning mod and Id the file, and both
    /// are passed to the install calls; Sha1 stays empty when the file lists no matching hash.
    /// </summary>
    private sealed class CurseForgeFileItem
    {
        public int ModId { get; init; }
        public long Id { get; init; }
        public string DisplayName { get; init; } = string.Empty;
        public string Details { get; init; } = string.Empty;
        public string Sha1 { get; init; } = string.Empty;
    /// <summary>
    /// Filled by GetRequiredDependencyIds and walked by BuildInstallPlanAsync to add dependency
    /// files to the install plan.
    /// </summary>
    public List<int> RequiredDependencyIds { get; init; } = new();
    }
    /// <summary>
    /// Row of the server tab, wrapping the API's file record together with the client comparison
    /// result from LoadServerModsAsync and whether its delete button is enabled.
    /// </summary>
    private sealed class ServerModItem
    {
        public ServerModItem(ServerModFileDto file, string clientState, bool canDelete)
        {
            File = file;
            ClientState = clientState;
            CanDelete = canDelete;
        }

        public ServerModFileDto File { get; }
        public string FileName => File.FileName;
        public string DisplayName => string.IsNullOrWhiteSpace(File.DisplayName) ? File.FileName : File.DisplayName;
        /// <summary>
        /// Falls back to the packaged app icon when the server reports no icon URL.
        /// </summary>
        public string IconUrl => string.IsNullOrWhiteSpace(File.IconUrl) ? "ms-appx:///Assets/Minecraft/NeoForge.png" : File.IconUrl;
        /// <summary>
        /// Shows the mod id when the server has one, otherwise the first twelve hash characters
        /// plus an ellipsis; Math.Min keeps a shorter hash from throwing. Example: "a.jar" of
        /// 2097152 bytes with no id shows "a.jar · 2.0 MB · SHA-256 " followed by a 12-character
        /// prefix.
        /// </summary>
        public string Details => File.FileName + " · " + FormatBytes(File.Length) + " · " + (string.IsNullOrWhiteSpace(File.ModId) ? "SHA-256 " + File.Sha256[..Math.Min(12, File.Sha256.Length)] + "…" : "ID: " + File.ModId);
        public string ClientState { get; }
        public bool CanDelete { get; }
    }

    private readonly ObservableCollection<CurseForgeModItem> _mods = new();
    private readonly ObservableCollection<CurseForgeFileItem> _files = new();
    private readonly ObservableCollection<ServerModItem> _serverMods = new();
    private readonly MinecraftServerApiClient _api;
    private readonly MinecraftServerDto _server;
    /// <summary>
    /// Client game folder; LoadServerModsAsync compares against files in its "mods" subfolder.
    /// </summary>
    private readonly string _clientDirectory;
    private readonly bool _clientInstalled;
    private readonly bool _serverCanInstall;
    /// <summary>
    /// Shared busy flag set only by SetLoading; every entry point checks it and returns, so one
    /// network or file operation runs at a time.
    /// </summary>
    private bool _loading;
    /// <summary>
    /// Set when a search is requested while busy; SearchAsync and the file-list handler check it in
    /// their finally blocks and then run the deferred search once.
    /// </summary>
    private bool _searchAgain;
    /// <summary>
    /// Keeps the sort box's initial selection, made in the constructor, from starting a search
    /// before the dialog is shown.
    /// </summary>
    private bool _dialogHasOpened;

    public NeoForgeModsDialog(MinecraftServerDto server, string clientDirectory, bool clientInstalled, MinecraftServerApiClient api, XamlRoot root)
    {
        InitializeComponent();
        XamlRoot = root;
        _server = server;
        _clientDirectory = clientDirectory;
        _clientInstalled = clientInstalled;
        _api = api;
        ModsListView.ItemsSource = _mods;
        FilesListView.ItemsSource = _files;
        ServerModsListView.ItemsSource = _serverMods;
        ServerSummaryText.Text = $"{server.Name} · Minecraft {server.MinecraftVersion} · NeoForge {server.DistributionVersion}";
        // Installing and deleting require status "Ready", runtime "Stopped" and no process id;
        // this is computed once here and never refreshed while the dialog is open.
        _serverCanInstall = server.Status == "Ready" && server.RuntimeState == "Stopped" && !server.RuntimeProcessId.HasValue;
        // Stays disabled until UpdateInstallButton sees a selected file and all preconditions
        // hold.
        InstallButton.IsEnabled = false;
        // The hint reports the first unmet requirement in this order: admin rights, then a stopped
        // server, then an installed client.
        if (!Session.EsAdmin)
            InstallPrerequisiteText.Text = "Puedes consultar e inspeccionar los mods. Solo los administradores pueden instalarlos o quitarlos.";
        else if (!_serverCanInstall)
            InstallPrerequisiteText.Text = "Detén el servidor para instalar mods en ambos destinos.";
        else if (!clientInstalled)
            InstallPrerequisiteText.Text = "Instala primero el cliente NeoForge de este servidor.";
        else
            InstallPrerequisiteText.Text = "Se instalarán el mod y sus dependencias en ambos destinos.";
        // Index 4 maps to sort field 6 in GetSelectedSortField; setting it raises SelectionChanged
        // now, which _dialogHasOpened still blocks.
        SortComboBox.SelectedIndex = 4;
        Opened += async (_, _) =>
        {
            // Set before the first search so that later sort changes trigger searches.
            _dialogHasOpened = true;
            // The search runs before the server list is read, so its installed marks start empty
            // and are corrected by UpdateCatalogInstalledState when LoadServerModsAsync finishes.
            await SearchAsync();
            await LoadServerModsAsync();
        };
    }

    private async void SearchButton_Click(object sender, RoutedEventArgs e)
    {
        await SearchAsync();
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e) => Hide();

    private async void RefreshInstalledModsButton_Click(object sender, RoutedEventArgs e) => await LoadServerModsAsync();

    /// <summary>
    /// Rebuilds the server tab from the API list; any failure, including an invalid file name,
    /// stops the loop, keeps the rows added so far and puts an error in the summary text.
    /// </summary>
    private async Task LoadServerModsAsync()
    {
        if (_loading) return;
        SetLoading(true, "Leyendo los mods instalados en el servidor…");
        _serverMods.Clear();
        try
        {
            List<ServerModFileDto> files = await _api.GetServerModsAsync(_server.Name);
            string modsDirectory = Path.Combine(_clientDirectory, "mods");
            // Sorted case-insensitively by file name so the tab order does not depend on the order
            // the API returns.
            foreach (ServerModFileDto file in files.OrderBy(mod => mod.FileName, StringComparer.OrdinalIgnoreCase))
            {
                // Throws for a name that is not a bare .jar file name, aborting the whole load
                // before the name is joined to the local mods folder.
                ValidateServerModFile(file);
                string localPath = Path.Combine(modsDirectory, file.FileName);
                // Kept when no local file exists; an existing file is hashed and compared instead.
                string clientState = "Falta en cliente";
                if (File.Exists(localPath))
                {
                    await using FileStream local = File.OpenRead(localPath);
                    // Convert.ToHexString yields uppercase hex, so the comparison ignores case;
                    // equal hashes give "Sincronizado", different ones "Se actualizará".
                    string localHash = Convert.ToHexString(await SHA256.HashDataAsync(local));
                    clientState = localHash.Equals(file.Sha256, StringComparison.OrdinalIgnoreCase) ? "Sincronizado" : "Se actualizará";
                }
                // Delete is offered only to admins while the server passes the stopped-state
                // check.
                _serverMods.Add(new ServerModItem(file, clientState, _serverCanInstall && Session.EsAdmin));
            }
            // Re-marks the catalogue rows now that _serverMods holds the fresh list.
            UpdateCatalogInstalledState();
            SyncClientButton.IsEnabled = !_loading && _clientInstalled;
            InstalledModsSummaryText.Text = files.Count == 0
                ? "No hay archivos .jar en la carpeta mods del servidor."
                : $"{files.Count} mod(s) detectados en el servidor · se compara cada archivo por SHA-256 con el cliente.";
            InstalledModsTab.Header = $"Mods del servidor ({files.Count})";
            StatusText.Text = files.Count == 0 ? "El servidor no tiene mods para sincronizar." : $"Leídos {files.Count} mods de las carpetas del servidor.";
        }
        catch (Exception ex)
        {
            InstalledModsSummaryText.Text = "No se pudo leer la carpeta mods del servidor.";
            StatusText.Text = "No se pudieron cargar los mods del servidor: " + ex.Message;
        }
        finally { SetLoading(false); }
    }

    /// <summary>
    /// Asks the API which installed mods depend on this file, then shows a confirmation flyout
    /// built in code; the deletion itself runs only from that flyout's confirm button.
    /// </summary>
    private async void DeleteServerModButton_Click(object sender, RoutedEventArgs e)
    {
        // Repeats the checks behind CanDelete, because the handler can be reached while a load is
        // running.
        if (_loading || !Session.EsAdmin || !_serverCanInstall) return;
        // The row's DataContext supplies the ServerModItem that this button belongs to.
        if (sender is not Button deleteButton || deleteButton.DataContext is not ServerModItem item) return;
        try
        {
            List<ServerModRemovalItemDto> dependants = await _api.GetServerModRemovalPlanAsync(_server.Name, item.FileName);
            StackPanel confirmation = new() { Spacing = 10, Width = 300 };
            string message = dependants.Count == 0
                ? $"¿Eliminar {item.DisplayName} del servidor?"
                : $"{item.DisplayName} necesita eliminarse junto con {dependants.Count} mod(s) que dependen de él:";
            confirmation.Children.Add(new TextBlock { Text = message, TextWrapping = Microsoft.UI.Xaml.TextWrapping.Wrap });
            if (dependants.Count > 0)
            {
                // At most eight dependant names are listed; with 11 dependants the flyout shows
                // eight names and "• y 3 más".
                List<string> names = dependants.Take(8).Select(mod => "• " + mod.DisplayName).ToList();
                if (dependants.Count > 8) names.Add($"• y {dependants.Count - 8} más");
                confirmation.Children.Add(new TextBlock { Text = string.Join(Environment.NewLine, names), TextWrapping = Microsoft.UI.Xaml.TextWrapping.Wrap, Foreground = new SolidColorBrush(Colors.Orange) });
                confirmation.Children.Add(new TextBlock { Text = "Si no se quitan, el servidor puede no iniciar o algunas funciones pueden fallar.", TextWrapping = Microsoft.UI.Xaml.TextWrapping.Wrap });
            }
            confirmation.Children.Add(new TextBlock { Text = "Los clientes sincronizados quitarán los archivos afectados la próxima vez que inicien.", TextWrapping = Microsoft.UI.Xaml.TextWrapping.Wrap, FontSize = 12 });
            StackPanel actions = new() { Orientation = Microsoft.UI.Xaml.Controls.Orientation.Horizontal, HorizontalAlignment = Microsoft.UI.Xaml.HorizontalAlignment.Right, Spacing = 8 };
            Microsoft.UI.Xaml.Controls.Button cancelButton = new() { Content = "Cancelar" };
            // The confirm label counts the mod itself, so 2 dependants read "Eliminar los 3 mods".
            Microsoft.UI.Xaml.Controls.Button confirmButton = new()
            {
                Content = dependants.Count == 0 ? "Eliminar" : $"Eliminar los {dependants.Count + 1} mods",
                Background = new SolidColorBrush(Colors.DarkRed),
                Foreground = new SolidColorBrush(Colors.White),
            };
            actions.Children.Add(cancelButton);
            actions.Children.Add(confirmButton);
            confirmation.Children.Add(actions);

            Flyout flyout = new() { Content = confirmation, Placement = FlyoutPlacementMode.Left };
            // Each click builds a fresh flyout with the current removal plan and attaches it to
            // the button.
            deleteButton.Flyout = flyout;
            cancelButton.Click += (_, __) => flyout.Hide();
            confirmButton.Click += async (_, __) =>
            {
                flyout.Hide();
                // Dependants are included exactly when the plan returned any, matching the count
                // shown in the flyout.
                await DeleteServerModAsync(item, dependants.Count > 0, dependants.Count);
            };
            flyout.ShowAt(deleteButton);
        }
        catch (Exception ex)
        {
            StatusText.Text = "No se pudieron comprobar las dependencias de " + item.DisplayName + ": " + ex.Message;
        }
    }

    /// <summary>
    /// Runs the removal, then reloads the server list only after a success.
    /// </summary>
    private async Task DeleteServerModAsync(ServerModItem item, bool includeDependants, int dependantCount)
    {
        SetLoading(true, "Eliminando " + item.FileName + " del servidor…");
        bool deleted = false;
        try
        {
            await _api.DeleteServerModAsync(_server.Name, item.FileName, includeDependants);
            deleted = true;
            StatusText.Text = dependantCount == 0
                ? item.DisplayName + " se eliminó del servidor. Se quitará de los clientes sincronizados al iniciar o sincronizar."
                : $"Se eliminaron {dependantCount + 1} mods dependientes. Se quitarán de los clientes al sincronizar.";
        }
        catch (Exception ex)
        {
            StatusText.Text = "No se pudo eliminar " + item.FileName + ": " + ex.Message;
        }
        finally { SetLoading(false); }
        // Placed after the finally block because LoadServerModsAsync returns at once while
        // _loading is still true.
        if (deleted)
        {
            string deletedMessage = StatusText.Text;
            await LoadServerModsAsync();
            StatusText.Text = deletedMessage;
        }
    }

    /// <summary>
    /// Runs the sync service against the client folder and streams its progress through SetLoading;
    /// it then reloads the server tab so the client states reflect the new files.
    /// </summary>
    private async void SyncClientButton_Click(object sender, RoutedEventArgs e)
    {
        if (_loading) return;
        if (!_clientInstalled) { StatusText.Text = "Instala primero el cliente NeoForge de este servidor."; return; }
        SetLoading(true, "Comparando los mods del servidor con el cliente…");
        string? syncResult = null;
        try
        {
            ServerModSyncService syncService = new(_api);
            // Each progress message calls SetLoading(true, …), which keeps the inputs disabled
            // while updating the status text.
            ServerModSyncResult result = await syncService.SyncAsync(_server.Name, _clientDirectory, message => SetLoading(true, message));
            syncResult = $"Cliente sincronizado: {result.Added} añadidos, {result.Updated} actualizados y {result.Removed} eliminados.";
            // Preserved files are reported only when there is at least one.
            if (result.Preserved > 0) syncResult += $" Se conservaron {result.Preserved} archivo(s) local(es) modificados manualmente.";
        }
        catch (Exception ex)
        {
            syncResult = "No se pudieron sincronizar todos los mods: " + ex.Message;
        }
        finally
        {
            SetLoading(false);
            // LoadServerModsAsync overwrites StatusText, so the sync result is written back after
            // it; SetLoading(false) must come first or the reload would return early.
            await LoadServerModsAsync();
            if (syncResult is not null) StatusText.Text = syncResult;
        }
    }

    /// <summary>
    /// Re-runs the search on each sort change once the dialog is open; while busy, SearchAsync
    /// defers it through _searchAgain.
    /// </summary>
    private async void SortComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (_dialogHasOpened) await SearchAsync();
    }

    private async void SearchTextBox_KeyDown(object sender, Microsoft.UI.Xaml.Input.KeyRoutedEventArgs e)
    {
        if (e.Key != VirtualKey.Enter) return;
        // Marks Enter as handled so it is not processed further once the search has started.
        e.Handled = true;
        await SearchAsync();
    }

    /// <summary>
    /// Maps the sort box index to the numeric sort field sent with the search; index 4 and any
    /// other value, including -1 with nothing selected, give 6.
    /// </summary>
    private int GetSelectedSortField() => SortComboBox.SelectedIndex switch
    {
        0 => 0,
        1 => 2,
        2 => 3,
        3 => 11,
        _ => 6,
    };

    /// <summary>
    /// Accepts only a non-blank name that equals its own Path.GetFileName and ends in ".jar"
    /// ignoring case; "sub/x.jar" fails because GetFileName returns "x.jar".
    /// </summary>
    private static void ValidateServerModFile(ServerModFileDto mod)
    {
        if (string.IsNullOrWhiteSpace(mod.FileName) || mod.FileName != Path.GetFileName(mod.FileName) || !mod.FileName.EndsWith(".jar", StringComparison.OrdinalIgnoreCase))
            throw new InvalidDataException("ServerAPI devolvió un nombre de mod no válido.");
    }

    /// <summary>
    /// Loads catalogue results for the server's game version, the search text and the chosen sort,
    /// replacing the mod and file lists; a call made while busy is queued through _searchAgain
    /// instead of running.
    /// </summary>
    private async Task SearchAsync()
    {
        if (_loading) { _searchAgain = true; return; }
        int sortField = GetSelectedSortField();
        // Set before the lists are cleared, so the selection change caused by _mods.Clear() hits
        // the _loading guard in ModsListView_SelectionChanged instead of fetching files.
        SetLoading(true, "Buscando mods compatibles en CurseForge…");
        _mods.Clear();
        _files.Clear();
        SelectedModNameText.Text = "Selecciona un mod";
        SelectedModSummaryText.Text = string.Empty;

        try
        {
            using System.Text.Json.JsonDocument response = await _api.SearchCurseForgeNeoForgeModsAsync(
                _server.MinecraftVersion,
                SearchTextBox.Text,
                0,
                sortField);
            // A missing or non-array "data" property leaves the list empty, which is reported as
            // no results.
            if (response.RootElement.TryGetProperty("data", out System.Text.Json.JsonElement data) &&
                data.ValueKind == System.Text.Json.JsonValueKind.Array)
            {
                foreach (System.Text.Json.JsonElement modElement in data.EnumerateArray())
                {
                    // The icon URL is read only when "logo" is an object; otherwise the row has no
                    // icon.
                    string? iconUrl = modElement.TryGetProperty("logo", out System.Text.Json.JsonElement logo) &&
                                      logo.ValueKind == System.Text.Json.JsonValueKind.Object
                        ? GetString(logo, "url")
                        : null;
                    CurseForgeModItem mod = new()
                    {
                        Id = GetInt(modElement, "id"),
                        Name = GetString(modElement, "name") ?? "Mod sin nombre",
                        Summary = GetString(modElement, "summary") ?? string.Empty,
                        IconUrl = iconUrl,
                        Slug = GetString(modElement, "slug") ?? string.Empty,
                    };
                    // Marks against the server list as currently loaded; an empty list marks
                    // nothing.
                    ServerModItem? installed = FindInstalledMod(mod.Name, mod.Slug);
                    mod.SetInstalledStatus(installed is not null);
                    _mods.Add(mod);
                }
            }
            // Falls back to the default sort's label when no item is selected.
            string order = (SortComboBox.SelectedItem as ComboBoxItem)?.Content?.ToString() ?? "Descargas totales";
            StatusText.Text = _mods.Count == 0
                ? "No hay resultados para esta combinación. Prueba con otra búsqueda."
                : $"Orden: {order}. Se encontraron {_mods.Count} mods para Minecraft {_server.MinecraftVersion} y NeoForge.";
        }
        catch (Exception ex)
        {
            StatusText.Text = "No se pudo consultar CurseForge: " + ex.Message;
        }
        finally
        {
            SetLoading(false);
            // Runs the deferred search once this one has released the busy flag; the flag is
            // cleared first so the nested call does not repeat itself.
            if (_searchAgain)
            {
                _searchAgain = false;
                await SearchAsync();
            }
        }
    }

    private void FilesListView_SelectionChanged(object sender, SelectionChangedEventArgs e) => UpdateInstallButton();

    /// <summary>
    /// Recomputes the install button's label and enabled state from the busy flag, admin rights,
    /// the server and client preconditions, the selected mod's installed mark and whether a file is
    /// selected.
    /// </summary>
    private void UpdateInstallButton()
    {
        if (InstallButton is null || FilesListView is null) return;
        bool alreadyInstalled = ModsListView.SelectedItem is CurseForgeModItem mod && mod.IsInstalledOnServer;
        InstallButton.Content = !Session.EsAdmin ? "Solo administradores" :
            alreadyInstalled ? "Ya instalado" : "Instalar en ambos";
        InstallButton.IsEnabled = !_loading && Session.EsAdmin && _serverCanInstall && _clientInstalled && !alreadyInstalled && FilesListView.SelectedItem is CurseForgeFileItem;
    }

    /// <summary>
    /// Fetches the compatible files for the newly selected mod and preselects the first; selection
    /// changes made while busy, such as those caused by clearing the list, are ignored.
    /// </summary>
    private async void ModsListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (_loading || ModsListView.SelectedItem is not CurseForgeModItem mod) return;
        SetLoading(true, $"Buscando archivos compatibles de {mod.Name}…");
        _files.Clear();
        SelectedModNameText.Text = mod.Name;
        // Appends the installed notice to the summary of marked mods, in the same format that
        // UpdateCatalogInstalledState uses.
        SelectedModSummaryText.Text = mod.IsInstalledOnServer ? mod.Summary + "\n\n✓ " + mod.InstalledStatusText + "." : mod.Summary;
        try
        {
            using System.Text.Json.JsonDocument response = await _api.GetCurseForgeNeoForgeFilesAsync(mod.Id, _server.MinecraftVersion);
            if (response.RootElement.TryGetProperty("data", out System.Text.Json.JsonElement data) &&
                data.ValueKind == System.Text.Json.JsonValueKind.Array)
            {
                foreach (System.Text.Json.JsonElement file in data.EnumerateArray())
                {
                    // The placeholder file name only affects the display; the install calls use
                    // ModId and Id.
                    string fileName = GetString(file, "fileName") ?? "archivo.jar";
                    string? displayName = GetString(file, "displayName");
                    string date = GetString(file, "fileDate") ?? string.Empty;
                    long length = GetLong(file, "fileLength");
                    List<int> dependencies = GetRequiredDependencyIds(file);
                    _files.Add(new CurseForgeFileItem
                    {
                        ModId = mod.Id,
                        Id = GetLong(file, "id"),
                        DisplayName = string.IsNullOrWhiteSpace(displayName) ? fileName : displayName,
                        Details = $"{FormatBytes(length)} · {FormatDate(date)} · {(dependencies.Count == 0 ? "Sin dependencias obligatorias" : $"{dependencies.Count} dependencia(s) obligatoria(s), se instalarán automáticamente")}",
                        Sha1 = GetSha1(file),
                        RequiredDependencyIds = dependencies,
                    });
                }
            }
            // Selecting the first file raises FilesListView_SelectionChanged, but the button stays
            // disabled until SetLoading(false) below recomputes it.
            FilesListView.SelectedIndex = _files.Count > 0 ? 0 : -1;
            StatusText.Text = _files.Count == 0 ? "No hay archivos compatibles disponibles para esta versión." : "Elige un archivo compatible.";
        }
        catch (Exception ex)
        {
            StatusText.Text = "No se pudieron consultar las versiones del mod: " + ex.Message;
        }
        finally
        {
            SetLoading(false);
            // Uses the same deferred-search handling as SearchAsync, since a search requested
            // while files were loading was only queued.
            if (_searchAgain)
            {
                _searchAgain = false;
                await SearchAsync();
            }
        }
    }

    /// <summary>
    /// Installs the resolved plan on the server one file at a time, then downloads the same files
    /// to the client; any exception stops both loops, and the status reports how far each one got.
    /// </summary>
    private async void InstallButton_Click(object sender, RoutedEventArgs e)
    {
        if (!Session.EsAdmin)
        {
            StatusText.Text = "Solo una cuenta administradora puede instalar mods en el servidor.";
            return;
        }
        if (_loading || FilesListView.SelectedItem is not CurseForgeFileItem file) return;
        if (!_serverCanInstall) { StatusText.Text = "Detén el servidor antes de instalar mods."; return; }
        if (!_clientInstalled) { StatusText.Text = "Instala primero el cliente NeoForge de este servidor."; return; }

        SetLoading(true, "Resolviendo dependencias compatibles…");
        int serverFilesInstalled = 0;
        int clientFilesInstalled = 0;
        bool installSucceeded = false;
        try
        {
            // Dependency resolution finishes, or throws, before anything is installed, so an
            // unresolved dependency leaves both sides untouched.
            List<CurseForgeFileItem> installPlan = await BuildInstallPlanAsync(file);
            for (int index = 0; index < installPlan.Count; index++)
            {
                CurseForgeFileItem item = installPlan[index];
                SetLoading(true, $"Instalando en servidor {index + 1}/{installPlan.Count}: {item.DisplayName}…");
                await _api.InstallCurseForgeModOnServerAsync(_server.Name, item.ModId, item.Id);
                serverFilesInstalled++;
            }
            // The client loop starts only after every server install has succeeded.
            for (int index = 0; index < installPlan.Count; index++)
            {
                CurseForgeFileItem item = installPlan[index];
                SetLoading(true, $"Instalando en cliente {index + 1}/{installPlan.Count}: {item.DisplayName}…");
                await _api.DownloadCurseForgeModToClientAsync(
                    item.ModId,
                    item.Id,
                    _server.MinecraftVersion,
                    _clientDirectory,
                    item.Sha1);
                clientFilesInstalled++;
            }
            StatusText.Text = $"Se instalaron {installPlan.Count} archivo(s), incluidas las dependencias, en servidor y cliente. Reinicia ambos para cargarlos.";
            installSucceeded = true;
        }
        catch (Exception ex)
        {
            // Example: a failure on the second client download of a three-file plan reports "3/1",
            // meaning three files on the server and one on the client.
            StatusText.Text = serverFilesInstalled > 0 || clientFilesInstalled > 0
                ? $"Instalación parcial de {serverFilesInstalled}/{clientFilesInstalled} archivo(s) (servidor/cliente) antes del error: {ex.Message}"
                : "No se pudo instalar el mod: " + ex.Message;
        }
        finally { SetLoading(false); }
        // Outside the finally block so that SetLoading(false) has already cleared the busy flag
        // LoadServerModsAsync checks.
        if (installSucceeded)
        {
            string installedMessage = StatusText.Text;
            await LoadServerModsAsync();
            StatusText.Text = installedMessage;
        }
    }

    /// <summary>
    /// Central busy switch: sets _loading, spins the ring, toggles every input and recomputes the
    /// install button; a null message leaves the current status text unchanged.
    /// </summary>
    private void SetLoading(bool value, string? message = null)
    {
        _loading = value;
        LoadingRing.IsActive = value;
        SearchButton.IsEnabled = !value;
        SearchTextBox.IsEnabled = !value;
        SortComboBox.IsEnabled = !value;
        ModsListView.IsEnabled = !value;
        FilesListView.IsEnabled = !value;
        ServerModsListView.IsEnabled = !value;
        RefreshInstalledModsButton.IsEnabled = !value;
        // Sync also requires the client to be installed.
        SyncClientButton.IsEnabled = !value && _clientInstalled;
        UpdateInstallButton();
        if (message is not null) StatusText.Text = message;
    }
    private bool IsInstalledOnServer(string name, string slug) => FindInstalledMod(name, slug) is not null;

    /// <summary>
    /// Returns the first server mod that matches a catalogue entry by any normalized key: the slug
    /// equal to the mod id or file name, or prefixing the file name; a mod id of three or more
    /// characters contained in the name; an id in parentheses in the name; or the full or
    /// pre-parenthesis name equal to the display name.
    /// </summary>
    private ServerModItem? FindInstalledMod(string name, string slug)
    {
        string normalizedName = NormalizeModKey(name);
        string normalizedBaseName = NormalizeModKey(name.Split('(', 2)[0]);
        string normalizedSlug = NormalizeModKey(slug);
        int start = name.IndexOf('(');
        int end = start >= 0 ? name.IndexOf(')', start + 1) : -1;
        // The end > start test fails both with no "(" (both values -1) and with "(" but no later
        // ")" (end -1), leaving the id empty. Example: "Better Tools (BT)" gives the name key
        // "bettertoolsbt", the base "bettertools" and the id "bt".
        string parenthesizedId = end > start ? NormalizeModKey(name[(start + 1)..end]) : string.Empty;
        return _serverMods.FirstOrDefault(installed =>
        {
            string installedId = NormalizeModKey(installed.File.ModId);
            string installedName = NormalizeModKey(installed.DisplayName);
            string installedFileName = NormalizeModKey(Path.GetFileNameWithoutExtension(installed.FileName));
            // Example: slug "better-tools" normalizes to "bettertools", which prefixes
            // "bettertools21" from "BetterTools-2.1.jar", so that file matches; the length check
            // stops one- or two-character ids from matching many names by containment.
            return (!string.IsNullOrEmpty(normalizedSlug) && (normalizedSlug == installedId || normalizedSlug == installedFileName || installedFileName.StartsWith(normalizedSlug, StringComparison.Ordinal)))
                || (!string.IsNullOrEmpty(installedId) && installedId.Length >= 3 && normalizedName.Contains(installedId, StringComparison.Ordinal))
                || (!string.IsNullOrEmpty(parenthesizedId) && installedId == parenthesizedId)
                || (!string.IsNullOrEmpty(normalizedName) && normalizedName == installedName)
                || (!string.IsNullOrEmpty(normalizedBaseName) && normalizedBaseName == installedName);
        });
    }

    /// <summary>
    /// Refreshes every catalogue row's installed mark against the current server list, then updates
    /// the selected mod's summary and the install button, both of which depend on the marks.
    /// </summary>
    private void UpdateCatalogInstalledState()
    {
        foreach (CurseForgeModItem mod in _mods)
        {
            ServerModItem? installed = FindInstalledMod(mod.Name, mod.Slug);
            mod.SetInstalledStatus(installed is not null);
        }
        if (ModsListView.SelectedItem is CurseForgeModItem selected)
            SelectedModSummaryText.Text = selected.IsInstalledOnServer
                ? selected.Summary + "\n\n✓ " + selected.InstalledStatusText + "."
                : selected.Summary;
        UpdateInstallButton();
    }

    /// <summary>
    /// Keeps only letters and digits, lowercased invariantly, so "Better-Tools_2" and
    /// "bettertools2" compare equal.
    /// </summary>
    private static string NormalizeModKey(string value)
        => new(value.Where(char.IsLetterOrDigit).Select(char.ToLowerInvariant).ToArray());

    /// <summary>
    /// Resolves the install set breadth-first: the chosen file first, then the newest compatible
    /// file for each required mod id, then that file's own requirements in turn; the installs
    /// follow this order.
    /// </summary>
    private async Task<List<CurseForgeFileItem>> BuildInstallPlanAsync(CurseForgeFileItem root)
    {
        List<CurseForgeFileItem> plan = new() { root };
        // Seeded with the root's mod id, so duplicate ids and cycles back to any mod already in
        // the plan are skipped.
        HashSet<int> seen = new() { root.ModId };
        Queue<int> pending = new(root.RequiredDependencyIds);
        while (pending.Count > 0)
        {
            int dependencyModId = pending.Dequeue();
            if (!seen.Add(dependencyModId)) continue;
            SetLoading(true, $"Buscando dependencia {dependencyModId}…");
            using JsonDocument response = await _api.GetCurseForgeNeoForgeFilesAsync(dependencyModId, _server.MinecraftVersion);
            // A dependency with no compatible file fails the whole plan, so nothing is installed.
            if (!response.RootElement.TryGetProperty("data", out JsonElement data) || data.ValueKind != JsonValueKind.Array || data.GetArrayLength() == 0)
                throw new InvalidOperationException($"No se encontró una versión NeoForge compatible para la dependencia CurseForge {dependencyModId}.");
            // Picks the newest file by ordinal comparison of fileDate strings, which follows
            // chronological order for timestamps written in one fixed-width format; a file without
            // a date string sorts last.
            JsonElement dependencyFile = data.EnumerateArray()
                .OrderByDescending(item => GetString(item, "fileDate"), StringComparer.Ordinal)
                .First();
            CurseForgeFileItem resolved = CreateFileItem(dependencyModId, dependencyFile);
            plan.Add(resolved);
            foreach (int nestedDependency in resolved.RequiredDependencyIds) pending.Enqueue(nestedDependency);
            // Checked after each file is added, so the plan may hold 100 files and throws when the
            // 101st arrives.
            if (plan.Count > 100) throw new InvalidOperationException("El árbol de dependencias supera el límite de seguridad de 100 archivos.");
        }
        return plan;
    }

    /// <summary>
    /// Builds a plan entry from a dependency's file JSON; Details is left empty because these
    /// entries never appear in the files list.
    /// </summary>
    private static CurseForgeFileItem CreateFileItem(int modId, JsonElement file)
    {
        string fileName = GetString(file, "fileName") ?? "archivo.jar";
        string? displayName = GetString(file, "displayName");
        return new CurseForgeFileItem
        {
            ModId = modId,
            Id = GetLong(file, "id"),
            DisplayName = string.IsNullOrWhiteSpace(displayName) ? fileName : displayName,
            Sha1 = GetSha1(file),
            RequiredDependencyIds = GetRequiredDependencyIds(file)
        };
    }

    /// <summary>
    /// Keeps dependencies whose relationType is 3 and whose modId is positive, without duplicates;
    /// an absent modId reads as 0 and is dropped, and an absent or non-array "dependencies" gives
    /// an empty list.
    /// </summary>
    private static List<int> GetRequiredDependencyIds(JsonElement file)
    {
        if (!file.TryGetProperty("dependencies", out JsonElement dependencies) || dependencies.ValueKind != JsonValueKind.Array)
            return new List<int>();
        return dependencies.EnumerateArray()
            .Where(dependency => GetInt(dependency, "relationType") == 3)
            .Select(dependency => GetInt(dependency, "modId"))
            .Where(modId => modId > 0)
            .Distinct()
            .ToList();
    }

    /// <summary>
    /// Returns the value of the first hash entry whose algo is 1, or an empty string when there is
    /// none or its value is not a string.
    /// </summary>
    private static string GetSha1(JsonElement file)
    {
        if (!file.TryGetProperty("hashes", out JsonElement hashes) || hashes.ValueKind != JsonValueKind.Array)
            return string.Empty;
        foreach (JsonElement hash in hashes.EnumerateArray()) if (GetInt(hash, "algo") == 1) return GetString(hash, "value") ?? string.Empty;
        return string.Empty;
    }

    /// <summary>
    /// Returns null unless the property exists and is a JSON string, so numbers and nulls never
    /// become text.
    /// </summary>
    private static string? GetString(JsonElement element, string property)
        => element.TryGetProperty(property, out JsonElement value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;

    /// <summary>
    /// Absent properties and values outside the Int32 range both read as 0; for example, 3000000000
    /// gives 0.
    /// </summary>
    private static int GetInt(JsonElement element, string property)
        => element.TryGetProperty(property, out JsonElement value) && value.TryGetInt32(out int number) ? number : 0;

    /// <summary>
    /// Absent or non-integer values read as 0, which FormatBytes shows as an unknown size.
    /// </summary>
    private static long GetLong(JsonElement element, string property)
        => element.TryGetProperty(property, out JsonElement value) && value.TryGetInt64(out long number) ? number : 0;

    /// <summary>
    /// Timestamps without an offset are taken as UTC and shown in local time with Spanish month
    /// names; an empty or unparsable string gives "Fecha desconocida".
    /// </summary>
    private static string FormatDate(string date)
        => DateTimeOffset.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out DateTimeOffset value)
            ? value.ToLocalTime().ToString("d MMM yyyy", CultureInfo.GetCultureInfo("es-ES"))
            : "Fecha desconocida";

    /// <summary>
    /// Zero or negative sizes show as unknown; from 1048576 bytes up the size is shown in MB with
    /// one decimal, below that in whole KB. For example, 524288 gives "512 KB" and 3145728 gives
    /// "3.0 MB", with the current culture's decimal separator.
    /// </summary>
    private static string FormatBytes(long bytes)
        => bytes <= 0 ? "Tamaño desconocido" : bytes >= 1048576 ? $"{bytes / 1024d / 1024d:0.0} MB" : $"{bytes / 1024d:0} KB";
}
