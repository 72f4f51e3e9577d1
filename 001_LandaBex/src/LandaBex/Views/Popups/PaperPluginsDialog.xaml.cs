/*
 * Drives a modal plugin manager for one Paper server, using the injected API client for every
 * network call: catalog search fills the project list, picking a project loads its compatible
 * versions, and the selected version decides what the single install button does. The installed
 * list comes from the server's plugins folder, and each project's installed flag is worked out by
 * matching its slug inside jar file names, so both lists are kept in step after every search,
 * install, upload and delete. A shared busy flag, set only through SetBusy, serialises catalog
 * work and locks the inputs. Changing actions are gated by CanModify, which is read fresh from the
 * server DTO on every use.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text.Json;
using System.Threading.Tasks;
using Windows.System;
using LandaBex.Services.Api;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using WinIU3_Dalletro_Launcher.Services.Info;

namespace LandaBex.Views.Popups;

public sealed partial class PaperPluginsDialog : ContentDialog
{
    /// <summary>
    /// Catalog row bound by the project template; its colour and badge properties are computed from
    /// IsInstalled, so the template only changes when that flag is set.
    /// </summary>
    private sealed class ProjectRow : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        private bool _installed;
        public bool IsInstalled
        {
            get => _installed;
            // Raises change notices for the three computed properties as well, because they have
            // no setters of their own and the bindings would otherwise keep showing the old
            // colours and badge.
            set
            {
                _installed = value;
                PropertyChanged?.Invoke(this, new(nameof(IsInstalled)));
                PropertyChanged?.Invoke(this, new(nameof(InstalledVisibility)));
                PropertyChanged?.Invoke(this, new(nameof(NameForeground)));
                PropertyChanged?.Invoke(this, new(nameof(RowBackground)));
            }
        }
        public Visibility InstalledVisibility => IsInstalled ? Visibility.Visible : Visibility.Collapsed;
        public string NameForeground => IsInstalled ? "#9AE6A8" : "White";
        public string RowBackground => IsInstalled ? "#33267D38" : "Transparent";
        public string Name { get; init; } = "";
        public string Owner { get; init; } = "";
        public string Slug { get; init; } = "";
        public string Summary { get; init; } = "";
        public string IconUrl { get; init; } = "";
    }
    /// <summary>
    /// One compatible release of the selected project. It keeps Owner and Slug so that
    /// LoadInstalledAsync can find the versions of a project whose jar has just appeared.
    /// </summary>
    private sealed class VersionRow
    {
        public string Name { get; init; } = "";
        public string Owner { get; init; } = "";
        public string Slug { get; init; } = "";
        public string FileName { get; init; } = "";
        public bool HasDownload { get; init; }
        public bool CanInstallExternal { get; init; }
        /// <summary>
        /// The only mutable field. InstallButton_Click sets it when a server install fails, which
        /// turns the install button into a manual fallback. LoadInstalledAsync clears it once a
        /// matching jar is present.
        /// </summary>
        public bool DownloadFailed { get; set; }
        public string Details { get; init; } = "";
        public string Sha256 { get; init; } = "";
        public string ExternalUrl { get; init; } = "";
    }
    private sealed class InstalledRow
    {
        public string FileName { get; init; } = "";
        public string DisplayName { get; init; } = "";
        public string Details { get; init; } = "";
        public string IconUrl { get; init; } = "";
        /// <summary>
        /// Copied from CanModify when the list is loaded, so it only changes on the next reload.
        /// </summary>
        public bool CanDelete { get; init; }
        public string State => "Instalado";
    }
    private readonly MinecraftServerDto _server;
    private readonly MinecraftServerApiClient _api;
    private readonly ObservableCollection<ProjectRow> _projects = new();
    private readonly ObservableCollection<VersionRow> _versions = new();
    private readonly ObservableCollection<InstalledRow> _installed = new();
    /// <summary>
    /// True only for an administrator while the server is Ready, its runtime is Stopped and no
    /// process id is recorded; any other combination blocks install, upload and delete.
    /// </summary>
    private bool CanModify => Session.EsAdmin && _server.Status == "Ready" && _server.RuntimeState == "Stopped" && _server.RuntimeProcessId is null;
    private JsonElement? _selectedProject;
    private bool _busy;
    private bool _opened;
    /// <summary>
    /// Binds the three observable collections to their lists and writes an initial status line
    /// explaining why changes are blocked, if they are. Data is not fetched until the dialog opens.
    /// </summary>
    public PaperPluginsDialog(MinecraftServerDto server, MinecraftServerApiClient api, XamlRoot root)
    {
        InitializeComponent();
        XamlRoot = root;
        _server = server;
        _api = api;
        ProjectsListView.ItemsSource = _projects;
        VersionsListView.ItemsSource = _versions;
        InstalledListView.ItemsSource = _installed;
        ServerSummaryText.Text = $"{server.Name} · Minecraft {server.MinecraftVersion} · Paper {server.DistributionVersion}";
        UploadPluginButton.IsEnabled = Session.EsAdmin && CanModify;
        // Setting the index here raises SortComboBox_SelectionChanged, but _opened is still false
        // at this point, so no search starts before the dialog is shown.
        SortComboBox.SelectedIndex = 0;
        if (!Session.EsAdmin) StatusText.Text = "Puedes consultar el catálogo y los plugins instalados. Solo administradores pueden instalarlos o eliminarlos.";
        else if (!CanModify) StatusText.Text = "Detén Paper por completo para instalar o eliminar plugins.";
        // Search runs before the installed list loads, so the projects are first marked with an
        // empty installed list; LoadInstalledAsync then goes back over the projects and sets their
        // real installed flags.
        Opened += async (_, _) =>
        {
            _opened = true;
            await SearchAsync();
            await LoadInstalledAsync();
        };
    }
    private void CloseButton_Click(object sender, RoutedEventArgs e) => Hide();
    private async void SearchButton_Click(object sender, RoutedEventArgs e) { await SearchAsync(); }
    private async void RefreshInstalled_Click(object sender, RoutedEventArgs e) { await LoadInstalledAsync(); }
    /// <summary>
    /// The _opened guard skips the selection event raised by the constructor; after opening, every
    /// change of sort order searches again.
    /// </summary>
    private async void SortComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) { if (_opened) await SearchAsync(); }
    private async void SearchTextBox_KeyDown(object sender, KeyRoutedEventArgs e)
    {
        // Marking the key handled keeps Enter from going on to other handlers once the search has
        // started.
        if (e.Key == VirtualKey.Enter) { e.Handled = true; await SearchAsync(); }
    }
    private async void ProjectsListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Ignores selection changes while busy, including the deselection raised when SearchAsync
        // clears the project list.
        if (_busy || ProjectsListView.SelectedItem is not ProjectRow project) return;
        _selectedProject = null;
        SelectedNameText.Text = project.Name;
        SelectedSummaryText.Text = project.Summary;
        _versions.Clear();
        OpenProjectButton.IsEnabled = true;
        SetBusy(true, $"Consultando versiones compatibles de {project.Name}…");
        try
        {
            // Versions are requested already filtered to this server's Minecraft version, so an
            // empty array means no compatible release, not an error.
            using var doc = await _api.GetHangarPaperPluginVersionsAsync(project.Owner, project.Slug, _server.MinecraftVersion);
            foreach (var item in doc.RootElement.EnumerateArray())
            {
                var downloads = item.TryGetProperty("downloads", out var d) ? d : default;
                // Uses the PAPER entry of downloads when it exists, or else treats downloads
                // itself as the platform entry; a missing or non-object downloads stays Undefined,
                // which makes every field below null.
                var paper = downloads.ValueKind == JsonValueKind.Object ? (downloads.TryGetProperty("PAPER", out var p) ? p : downloads) : default;
                var fileInfo = paper.ValueKind == JsonValueKind.Object && paper.TryGetProperty("fileInfo", out var fi) ? fi : default;
                // Missing name, hash or URLs become null instead of throwing, and the object
                // initialiser below supplies the fallbacks.
                var jarName = fileInfo.ValueKind == JsonValueKind.Object && fileInfo.TryGetProperty("name", out var n) ? n.GetString() : null;
                var sha256 = fileInfo.ValueKind == JsonValueKind.Object && fileInfo.TryGetProperty("sha256Hash", out var sh) ? sh.GetString() : null;
                var downloadUrl = paper.ValueKind == JsonValueKind.Object && paper.TryGetProperty("downloadUrl", out var url) ? url.GetString() : null;
                var externalUrl = paper.ValueKind == JsonValueKind.Object && paper.TryGetProperty("externalUrl", out var externalUrlProperty) ? externalUrlProperty.GetString() : null;
                var canInstallExternal = item.TryGetProperty("canInstallExternal", out var canInstall) && canInstall.ValueKind == JsonValueKind.True;
                var dependencyCount = item.TryGetProperty("dependencies", out var dependencies) && dependencies.ValueKind == JsonValueKind.Array ? dependencies.GetArrayLength() : 0;
                var versionName = Read(item, "name") ?? "Versión";
                // With no jar name, a file name is built from slug and version, so slug "foo" and
                // version "1.2" give "foo-1.2.jar". Details combine the formatted size, the count
                // of declared dependencies and where the download comes from.
                _versions.Add(new()
                {
                    Name = versionName,
                    Owner = project.Owner,
                    Slug = project.Slug,
                    FileName = jarName ?? $"{project.Slug}-{versionName}.jar",
                    HasDownload = !string.IsNullOrWhiteSpace(downloadUrl),
                    CanInstallExternal = canInstallExternal,
                    ExternalUrl = externalUrl ?? "",
                    Details = $"{(fileInfo.ValueKind == JsonValueKind.Object && fileInfo.TryGetProperty("sizeBytes", out var size) ? FormatBytes(size.GetInt64()) : "Tamaño no indicado")} · {(dependencyCount == 0 ? "Sin dependencias declaradas" : $"{dependencyCount} dependencia(s) declarada(s)")} · {(string.IsNullOrEmpty(downloadUrl) ? (canInstallExternal ? "Descarga directa del autor" : "Descarga externa") : "Descarga Hangar")}",
                    Sha256 = sha256 ?? "",
                });
            }
            // Selecting the first version runs VersionsListView_SelectionChanged, which sets up
            // the install button for it; with no versions the index is -1 and the button falls
            // back to opening the project.
            VersionsListView.SelectedIndex = _versions.Count > 0 ? 0 : -1;
            StatusText.Text = _versions.Count == 0 ? "Hangar no tiene una versión compatible con esta instancia." : "Las dependencias declaradas por el autor aparecen en los detalles; Hangar no siempre las aloja.";
        }
        catch (Exception exception) { StatusText.Text = $"No se pudieron consultar las versiones: {exception.Message}"; }
        finally { SetBusy(false); }
    }
    /// <summary>
    /// Puts the install button into one of three modes: manual fallback after a failed install,
    /// server install when a download exists, or opening a web page. SetBusy and the install error
    /// path also call it with null arguments, since it reads only the current selections and flags.
    /// </summary>
    private void VersionsListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var selection = VersionsListView.SelectedItem as VersionRow;
        // Only an absolute https URL counts as an external download; for example an http link is
        // ignored and the button opens the project page instead.
        var externalSelected = selection is not null && Uri.TryCreate(selection.ExternalUrl, UriKind.Absolute, out var externalUri) && externalUri.Scheme == Uri.UriSchemeHttps;
        var projectSelected = ProjectsListView.SelectedItem is ProjectRow;
        // A failed server install takes priority over everything else, even if the version still
        // has a download URL.
        if (selection?.DownloadFailed == true)
        {
            InstallButton.Content = "Abrir Hangar y subir manualmente";
            InstallButton.IsEnabled = !_busy && projectSelected;
            if (!_busy) StatusText.Text = "ServerAPI no pudo descargar o validar este JAR. Abre el proyecto en Hangar, descarga el archivo y súbelo desde «Plugins del servidor».";
        }
        else if (selection is not null && (selection.HasDownload || selection.CanInstallExternal))
        {
            // The label and status give the first reason that blocks the install, checking
            // installed, then not admin, then not stopped; the button is enabled only when none of
            // them applies.
            var catalogProject = ProjectsListView.SelectedItem as ProjectRow;
            InstallButton.Content = catalogProject?.IsInstalled == true ? "Ya instalado" : !Session.EsAdmin ? "Solo administradores" : "Instalar en servidor";
            InstallButton.IsEnabled = !_busy && CanModify && Session.EsAdmin && catalogProject is not null && !catalogProject.IsInstalled;
            if (!_busy) StatusText.Text = catalogProject?.IsInstalled == true ? "Plugin instalado en el servidor. Para cargarlo, es necesario reiniciar Paper." : !Session.EsAdmin ? "Esta versión se descarga desde Hangar; solo un administrador puede instalarla." : !CanModify ? "Detén Paper por completo para instalar este plugin." : selection.CanInstallExternal ? "Descarga directa desde el servidor oficial del autor. Al terminar, reinicia Paper para cargar el plugin." : "Descarga directa de Hangar. Al terminar, reinicia Paper para cargar el plugin.";
        }
        else
        {
            // Nothing can be installed here, so the button opens the external download if there is
            // one, or else the project page.
            InstallButton.Content = externalSelected ? "Abrir descarga externa" : projectSelected ? "Abrir proyecto en Hangar" : "Selecciona un plugin";
            InstallButton.IsEnabled = !_busy && (externalSelected || projectSelected);
            if (!_busy && selection is not null) StatusText.Text = externalSelected ? "Esta versión se descarga fuera de Hangar; el botón abre la página del autor. Después sube el JAR desde «Plugins del servidor»." : "Hangar no publica una descarga directa ni un enlace externo para esta versión.";
        }
    }
    private void OpenProjectButton_Click(object sender, RoutedEventArgs e)
    {
        if (ProjectsListView.SelectedItem is not ProjectRow project) return;
        OpenWebPage($"https://hangar.papermc.io/{Uri.EscapeDataString(project.Owner)}/{Uri.EscapeDataString(project.Slug)}", "Se abrió la página del plugin en Hangar.");
    }
    /// <summary>
    /// Checks the cases in the same order as VersionsListView_SelectionChanged so that the click
    /// matches the label: manual fallback, external page, project page, and only then a server
    /// install.
    /// </summary>
    private async void InstallButton_Click(object sender, RoutedEventArgs e)
    {
        if (VersionsListView.SelectedItem is VersionRow { DownloadFailed: true } failedVersion && ProjectsListView.SelectedItem is ProjectRow failedProject)
        {
            OpenWebPage($"https://hangar.papermc.io/{Uri.EscapeDataString(failedProject.Owner)}/{Uri.EscapeDataString(failedProject.Slug)}", "Descarga el JAR desde Hangar y súbelo en la pestaña «Plugins del servidor».");
            return;
        }
        if (VersionsListView.SelectedItem is VersionRow externalVersion && !externalVersion.HasDownload && !externalVersion.CanInstallExternal && Uri.TryCreate(externalVersion.ExternalUrl, UriKind.Absolute, out var externalUri) && externalUri.Scheme == Uri.UriSchemeHttps)
        {
            OpenWebPage(externalUri.AbsoluteUri, "Esta versión se descarga fuera de Hangar. Aún no está instalada: descarga el archivo y súbelo desde «Plugins del servidor».");
            return;
        }
        // Happens when the project has no compatible version, so nothing in the versions list can
        // be selected, or when the selected version offers no download at all.
        if ((VersionsListView.SelectedItem is null || VersionsListView.SelectedItem is VersionRow { HasDownload: false, CanInstallExternal: false }) && ProjectsListView.SelectedItem is ProjectRow selectedProject)
        {
            var projectUri = new Uri($"https://hangar.papermc.io/{Uri.EscapeDataString(selectedProject.Owner)}/{Uri.EscapeDataString(selectedProject.Slug)}");
            OpenWebPage(projectUri.AbsoluteUri, "Se abrió la página del proyecto en Hangar. Consulta allí las descargas disponibles para otras versiones de Minecraft.");
            return;
        }
        if (!Session.EsAdmin)
        {
            StatusText.Text = "Solo los administradores pueden instalar plugins.";
            return;
        }
        // Checks everything again before installing, because the state may have changed since the
        // button was last refreshed.
        if (!CanModify || ProjectsListView.SelectedItem is not ProjectRow project || VersionsListView.SelectedItem is not VersionRow version || (!version.HasDownload && !version.CanInstallExternal)) return;
        SetBusy(true, $"Instalando {project.Name} {version.Name} en el servidor…");
        string? failureMessage = null;
        try
        {
            InstallProgressBar.Visibility = Visibility.Visible;
            InstallProgressBar.Value = 1;
            // Starts the install without awaiting it, so the loop below can poll progress while
            // the request is still running.
            var installTask = _api.InstallHangarPaperPluginAsync(_server.Name, project.Owner, project.Slug, version.Name);
            // Polls the server status about every 650 ms, and stops at once if the install
            // finishes first because Task.WhenAny returns early. Polling errors are swallowed so
            // that a lost status call does not stop the install, and progress from other
            // operations is ignored.
            while (!installTask.IsCompleted)
            {
                try
                {
                    var status = await _api.GetStatusAsync(_server.Name);
                    if (status.Operation == "PaperPluginInstallation")
                    {
                        InstallProgressBar.Value = status.ProgressPercent;
                        StatusText.Text = $"{status.Message} ({status.ProgressPercent}%)";
                    }
                }
                catch { }
                if (!installTask.IsCompleted) await Task.WhenAny(installTask, Task.Delay(650));
            }
            // Awaiting the finished task rethrows any install error into the catch below.
            await installTask;
            // A normal reply is not enough on its own: the server status must report this
            // operation as Completed, or the error or message it gives is thrown as the failure.
            var completed = await _api.GetStatusAsync(_server.Name);
            if (completed.Operation != "PaperPluginInstallation" || completed.State != "Completed") throw new InvalidOperationException(completed.Error ?? completed.Message ?? "ServerAPI no confirmó la instalación del plugin.");
            InstallProgressBar.Value = 100;
            StatusText.Text = $"{project.Name} instalado en el servidor. Para cargar el plugin, es necesario reiniciar Paper.";
            // Marks the row at once, then reloads the installed list, which sets the flag again
            // from the real jar names.
            project.IsInstalled = true;
            await LoadInstalledAsync();
        }
        catch (Exception exception)
        {
            // Any failure, including one from the confirmation, switches this version to manual
            // mode, and the handler call redraws the button as "open Hangar and upload".
            version.DownloadFailed = true;
            VersionsListView_SelectionChanged(this, null!);
            failureMessage = $"ServerAPI no pudo instalar {project.Name}: {exception.Message}. Puedes abrir Hangar y subir el JAR manualmente.";
        }
        finally { SetBusy(false); InstallProgressBar.Visibility = Visibility.Collapsed; if (failureMessage is not null) StatusText.Text = failureMessage; }
    }
    /// <summary>
    /// Replaces the project list with a fresh query. It is skipped while busy, and versions are
    /// cleared too because they belong to the old selection.
    /// </summary>
    private async Task SearchAsync()
    {
        if (_busy) return;
        SetBusy(true, "Buscando plugins en Hangar…");
        _projects.Clear();
        _versions.Clear();
        _selectedProject = null;
        try
        {
            // Uses the Tag of the selected sort item, which is one of downloads, stars, updated or
            // newest; it falls back to downloads if no item is selected.
            var sort = (SortComboBox.SelectedItem as ComboBoxItem)?.Tag?.ToString() ?? "downloads";
            using var doc = await _api.SearchHangarPaperPluginsAsync(SearchTextBox.Text, sort);
            // A reply without a result property leaves the list empty, which gives the no-results
            // message.
            if (doc.RootElement.TryGetProperty("result", out var result))
                foreach (var item in result.EnumerateArray())
                {
                    var owner = Read(item, "namespace", "owner");
                    var slug = Read(item, "namespace", "slug");
                    var row = new ProjectRow
                    {
                        Name = Read(item, "name") ?? slug,
                        Owner = owner ?? "",
                        Slug = slug ?? "",
                        Summary = Read(item, "description") ?? "",
                        IconUrl = Read(item, "avatarUrl") ?? "",
                    };
                    // Marks the project as installed when any installed file name contains its
                    // slug, ignoring case; for example slug "foo" matches "Foo-1.0.jar".
                    row.IsInstalled = _installed.Any(plugin => plugin.FileName.Contains(row.Slug, StringComparison.OrdinalIgnoreCase));
                    _projects.Add(row);
                }
            StatusText.Text = _projects.Count == 0 ? "No hay proyectos compatibles con Paper para esta búsqueda." : $"Hangar devolvió {_projects.Count} proyectos. Elige uno para ver sus versiones para Minecraft {_server.MinecraftVersion}.";
        }
        catch (Exception exception) { StatusText.Text = $"No se pudo consultar Hangar: {exception.Message}"; }
        finally { SetBusy(false); }
    }
    /// <summary>
    /// Reads the server's plugin folder and updates the installed list, the tab header and the
    /// catalog's installed flags. It does not use the busy flag, so callers may run it inside their
    /// own busy section, and errors are shown in the installed summary, not the main status.
    /// </summary>
    private async Task LoadInstalledAsync()
    {
        try
        {
            using var doc = await _api.GetPaperPluginsAsync(_server.Name);
            // Clearing only after the request succeeds keeps the previous list when the fetch
            // fails.
            _installed.Clear();
            foreach (var item in doc.RootElement.EnumerateArray())
            {
                // File name and length fall back to "plugin.jar" and 0 when missing; the hash is
                // cut to its first 12 characters followed by an ellipsis.
                var file = Read(item, "fileName") ?? "plugin.jar";
                var length = item.TryGetProperty("length", out var l) ? l.GetInt64() : 0;
                // Uses the same slug match as SearchAsync to borrow the catalog name and icon;
                // files without a match show their file name and the bundled Paper icon.
                var knownProject = _projects.FirstOrDefault(p => file.Contains(p.Slug, StringComparison.OrdinalIgnoreCase));
                _installed.Add(new()
                {
                    FileName = file,
                    DisplayName = knownProject?.Name ?? Path.GetFileNameWithoutExtension(file),
                    IconUrl = knownProject?.IconUrl ?? "ms-appx:///Assets/Minecraft/Paper.png",
                    Details = $"{FormatBytes(length)} · SHA-256 {(Read(item, "sha256") ?? "")[..Math.Min(12, (Read(item, "sha256") ?? "").Length)]}…",
                    CanDelete = CanModify,
                });
            }
            // Updates every catalog row, and for each installed project clears the failed flag on
            // its versions so the install button leaves manual mode.
            foreach (var project in _projects)
            {
                project.IsInstalled = _installed.Any(plugin => plugin.FileName.Contains(project.Slug, StringComparison.OrdinalIgnoreCase));
                if (!project.IsInstalled) continue;

                // ServerAPI validó este JAR después de una descarga previamente fallida.
                foreach (var version in _versions.Where(version => version.Owner.Equals(project.Owner, StringComparison.OrdinalIgnoreCase) && version.Slug.Equals(project.Slug, StringComparison.OrdinalIgnoreCase)))
                    version.DownloadFailed = false;
            }
            InstalledSummaryText.Text = _installed.Count == 0 ? "No hay archivos .jar en plugins/." : $"{_installed.Count} plugin(s) detectados en la carpeta real del servidor.";
            InstalledTab.Header = $"Plugins del servidor ({_installed.Count})";
        }
        catch (Exception exception) { InstalledSummaryText.Text = $"No se pudo leer plugins/: {exception.Message}"; }
    }
    /// <summary>
    /// Sends one picked archive or jar to the server for unpacking and checking, then reloads the
    /// installed list. Admin rights and a stopped server are checked before the picker opens.
    /// </summary>
    private async void UploadPlugin_Click(object sender, RoutedEventArgs e)
    {
        if (!Session.EsAdmin) { StatusText.Text = "Solo los administradores pueden subir plugins."; return; }
        if (!CanModify) { StatusText.Text = "Detén Paper por completo antes de subir plugins."; return; }
        var picker = new Windows.Storage.Pickers.FileOpenPicker();
        // A desktop WinUI app must link the picker to the main window handle before showing it.
        WinRT.Interop.InitializeWithWindow.Initialize(picker, WinRT.Interop.WindowNative.GetWindowHandle(App.MainAppWindow!));
        picker.FileTypeFilter.Add(".jar");
        picker.FileTypeFilter.Add(".zip");
        picker.FileTypeFilter.Add(".rar");
        var file = await picker.PickSingleFileAsync();
        if (file is null) return;
        SetBusy(true, $"Subiendo y validando {file.Name}…");
        // The message is written after SetBusy(false) because SetBusy runs the version handler
        // again, which could otherwise overwrite the upload result.
        string? message = null;
        try
        {
            var json = await _api.UploadPaperPluginArchiveAsync(_server.Name, file.Path);
            using var doc = JsonDocument.Parse(json);
            // The count is the length of the installed array in the reply, and is 1 when the reply
            // has no such array.
            var count = doc.RootElement.TryGetProperty("installed", out var installed) && installed.ValueKind == JsonValueKind.Array ? installed.GetArrayLength() : 1;
            message = $"Se añadieron {count} plugin(s) al servidor. Reinicia Paper para que los cargue.";
            await LoadInstalledAsync();
        }
        catch (Exception exception) { message = $"No se pudieron subir los plugins: {exception.Message}"; }
        finally { SetBusy(false); if (message is not null) StatusText.Text = message; }
    }
    /// <summary>
    /// Asks for confirmation in a flyout next to the row's Delete button, then deletes the file and
    /// reloads the list. The row comes from the button's DataContext, so each button acts on its
    /// own file.
    /// </summary>
    private async void DeletePlugin_Click(object sender, RoutedEventArgs e)
    {
        if (!Session.EsAdmin || !CanModify || sender is not Button button || button.DataContext is not InstalledRow row) return;
        var panel = new StackPanel { Spacing = 10, Width = 290 };
        panel.Children.Add(new TextBlock { Text = $"¿Eliminar {row.DisplayName} ({row.FileName}) del servidor? Paper tendrá que reiniciarse para aplicar el cambio.", TextWrapping = TextWrapping.Wrap });
        var actions = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Spacing = 8 };
        var cancel = new Button { Content = "Cancelar" };
        var confirm = new Button { Content = "Eliminar", Background = new SolidColorBrush(Microsoft.UI.Colors.DarkRed), Foreground = new SolidColorBrush(Microsoft.UI.Colors.White) };
        actions.Children.Add(cancel);
        actions.Children.Add(confirm);
        panel.Children.Add(actions);
        // Each click builds a new flyout and attaches it to the button; the confirm handler
        // captures this row.
        var flyout = new Flyout { Content = panel, Placement = FlyoutPlacementMode.Left };
        button.Flyout = flyout;
        cancel.Click += (_, _) => flyout.Hide();
        // The same busy, call, reload steps as upload, with the flyout closed first so it is not
        // left open over the progress state.
        confirm.Click += async (_, _) =>
        {
            flyout.Hide();
            SetBusy(true, $"Eliminando {row.FileName}…");
            string? message = null;
            try
            {
                await _api.DeletePaperPluginAsync(_server.Name, row.FileName);
                message = "Plugin eliminado. Reinicia Paper para aplicar el cambio.";
                await LoadInstalledAsync();
            }
            catch (Exception exception) { message = $"No se pudo eliminar el plugin: {exception.Message}"; }
            finally { SetBusy(false); if (message is not null) StatusText.Text = message; }
        };
        flyout.ShowAt(button);
    }
    /// <summary>
    /// The single place where the busy flag changes. It disables the search and list inputs, sets
    /// the upload button from the current permissions, and runs the version handler again so the
    /// install button reflects the new busy state.
    /// </summary>
    private void SetBusy(bool busy, string? message = null)
    {
        _busy = busy;
        LoadingRing.IsActive = busy;
        SearchButton.IsEnabled = !busy;
        SearchTextBox.IsEnabled = !busy;
        ProjectsListView.IsEnabled = !busy;
        VersionsListView.IsEnabled = !busy;
        UploadPluginButton.IsEnabled = !busy && Session.EsAdmin && CanModify;
        if (message is not null) StatusText.Text = message;
        // Passing null is allowed because the handler reads neither argument.
        VersionsListView_SelectionChanged(this, null!);
    }

    /// <summary>
    /// Opens the URL in the default browser through the shell; the status line shows either the
    /// success text or the launch error.
    /// </summary>
    private void OpenWebPage(string url, string successMessage)
    {
        try
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            StatusText.Text = successMessage;
        }
        catch (Exception exception)
        {
            StatusText.Text = $"Windows no pudo abrir la página web: {exception.Message}";
        }
    }
    /// <summary>
    /// Returns the string value of a property, or null when the element is not an object, the
    /// property is missing or it is not a string.
    /// </summary>
    private static string? Read(JsonElement e, string property) => e.ValueKind == JsonValueKind.Object && e.TryGetProperty(property, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
    /// <summary>
    /// Reads a nested string such as namespace.owner. The outer element must be an object, because
    /// TryGetProperty is called on it directly; a non-object parent is handled by the inner Read.
    /// </summary>
    private static string? Read(JsonElement e, string parent, string child) => e.TryGetProperty(parent, out var p) ? Read(p, child) : null;
    /// <summary>
    /// Uses binary units with up to one decimal for KB and two for MB: 1023 gives "1023 B", 1536
    /// gives "1.5 KB" and 5242880 gives "5 MB". The decimal separator follows the current culture.
    /// </summary>
    private static string FormatBytes(long value) => value < 1024 ? $"{value} B" : value < 1048576 ? $"{value / 1024d:0.#} KB" : $"{value / 1048576d:0.##} MB";
}
