/*
 * Edits the touch panel's buttons and opens that panel on a chosen screen, and manages the game
 * folders that are scanned for installed games. Picking a button in LV_CalmezoTopButtons loads its
 * fields into the editor. Edits go back into that same selected object, and the
 * _loadingCalmezoEditor flag keeps the loading step from writing back. LaunchCalmezoPanel saves
 * the editor state and the device choices to SettingsManager before it builds the deck and opens
 * the window. On the games side, folder paths in _manualGameFolders are scanned into
 * _detectedPCGames. Selected entries are added to the library and dropped from the pending store.
 */
using LandaBex.Models;
using LandaBex.Models.Calmezo;
using LandaBex.Services.Calmezo;
using LandaBex.Views.Calmezo;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using Path = System.IO.Path;
using Uri = System.Uri;
using Visibility = Microsoft.UI.Xaml.Visibility;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace LandaBex.Views.Panels
{
    public sealed partial class ConfigPanel : Page
    {
        /// <summary>
        /// Fills the editor from a button, or clears it and disables every editing control when the
        /// button is null. With a null button the type combo shows Custom.
        /// </summary>
        private void LoadCalmezoEditor(CalmezoTopButtonSetting? button)
        {
            // Set before any field is assigned. While it is true, SaveCalmezoEditorToSelected
            // returns at once, so filling the fields cannot overwrite the button being loaded with
            // half-filled values.
            _loadingCalmezoEditor = true;
            TB_CalmezoTopTitle.Text = button?.Title ?? string.Empty;
            TB_CalmezoTopIcon.Text = button?.IconPath ?? string.Empty;
            TB_CalmezoSourceFolder.Text = button?.SourceFolder ?? string.Empty;

            SelectCalmezoType(button?.Type ?? CalmezoButtonType.Custom);

            bool haveSelection = button != null;
            TB_CalmezoTopTitle.IsEnabled = haveSelection;
            TB_CalmezoTopIcon.IsEnabled = haveSelection;
            TB_CalmezoSourceFolder.IsEnabled = haveSelection;
            CB_CalmezoTopType.IsEnabled = haveSelection;
            BTN_CalmezoPickTopIcon.IsEnabled = haveSelection;
            BTN_CalmezoPickSourceFolder.IsEnabled = haveSelection;
            BTN_CalmezoDeleteTop.IsEnabled = haveSelection;
            BTN_CalmezoPickChildIcon.IsEnabled = haveSelection;
            _loadingCalmezoEditor = false;
        }

        /// <summary>
        /// Writes the editor fields into the selected list item itself, so the list and the later
        /// save see the change without copying. It does nothing while the editor is loading or when
        /// nothing is selected.
        /// </summary>
        private void SaveCalmezoEditorToSelected()
        {
            if (_loadingCalmezoEditor || LV_CalmezoTopButtons.SelectedItem is not CalmezoTopButtonSetting button)
                return;

            button.Title = TB_CalmezoTopTitle.Text?.Trim() ?? string.Empty;
            // The icon path is passed through CopyIconToStorage on every save, and the returned
            // path is what gets stored.
            button.IconPath = CalmezoStorageService.CopyIconToStorage(TB_CalmezoTopIcon.Text?.Trim());
            button.SourceFolder = TB_CalmezoSourceFolder.Text?.Trim() ?? string.Empty;

            // The type changes only when the chosen item's Tag parses as an CalmezoButtonType
            // name. Otherwise the button keeps its previous type.
            if (CB_CalmezoTopType.SelectedItem is ComboBoxItem item &&
                Enum.TryParse(item.Tag?.ToString(), out CalmezoButtonType selectedType))
            {
                button.Type = selectedType;
            }

            // A Sounds button never keeps its own folder. The folder is copied into storage and
            // the button points at CalmezoStorageService.SoundsFolder.
            if (button.Type == CalmezoButtonType.Sounds)
            {
                CalmezoStorageService.CopySoundFolderToStorage(button.SourceFolder);
                button.SourceFolder = CalmezoStorageService.SoundsFolder;
                // The text box is rewritten only when it differs. After one rewrite the next save
                // finds matching text and stops here, so the text and the button settle on the
                // storage folder.
                if (!string.Equals(TB_CalmezoSourceFolder.Text, button.SourceFolder, StringComparison.OrdinalIgnoreCase))
                    TB_CalmezoSourceFolder.Text = button.SourceFolder;
            }

            RefreshCalmezoPreview();
        }

        /// <summary>
        /// Matches the combo items' Tag strings against the enum name, ignoring case. If no tag
        /// matches, the first item is selected.
        /// </summary>
        private void SelectCalmezoType(CalmezoButtonType type)
        {
            foreach (ComboBoxItem item in CB_CalmezoTopType.Items)
            {
                if (string.Equals(item.Tag?.ToString(), type.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    CB_CalmezoTopType.SelectedItem = item;
                    return;
                }
            }

            CB_CalmezoTopType.SelectedIndex = 0;
        }

        /// <summary>
        /// Also runs with a null selection, for example after the last button is deleted, which
        /// clears and disables the editor.
        /// </summary>
        private void LV_CalmezoTopButtons_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LoadCalmezoEditor(LV_CalmezoTopButtons.SelectedItem as CalmezoTopButtonSetting);
            RefreshCalmezoPreview();
        }

        private void CalmezoTopEditor_Changed(object sender, TextChangedEventArgs e) => SaveCalmezoEditorToSelected();
        private void CB_CalmezoTopType_SelectionChanged(object sender, SelectionChangedEventArgs e) => SaveCalmezoEditorToSelected();

        /// <summary>
        /// New buttons start as Custom with the settings icon copied into storage. The icon path
        /// comes from Path.GetFullPath, so it resolves against the process's current directory.
        /// </summary>
        private void BTN_CalmezoAddTop_Click(object sender, RoutedEventArgs e)
        {
            var button = new CalmezoTopButtonSetting
            {
                Title = "Nuevo",
                Type = CalmezoButtonType.Custom,
                IconPath = CalmezoStorageService.CopyIconToStorage(Path.Combine(AppContext.BaseDirectory, "Assets/Icons/settings.png"))
            };
            _calmezoButtons.Add(button);
            // Selecting the new item raises LV_CalmezoTopButtons_SelectionChanged, which loads it
            // into the editor.
            LV_CalmezoTopButtons.SelectedItem = button;
            RefreshCalmezoPreview();
        }

        private void BTN_CalmezoDeleteTop_Click(object sender, RoutedEventArgs e)
        {
            if (LV_CalmezoTopButtons.SelectedItem is not CalmezoTopButtonSetting button)
                return;
            // The index is read before removal so the selection can stay at the same position.
            var index = _calmezoButtons.IndexOf(button);
            _calmezoButtons.Remove(button);
            // Selects the item that moved into the removed slot, or the new last item. With 3
            // buttons, deleting index 2 selects Math.Min(2, 1) = 1. Deleting the only button gives
            // Math.Min(0, -1) = -1, which clears the selection.
            LV_CalmezoTopButtons.SelectedIndex = Math.Min(index, _calmezoButtons.Count - 1);
            RefreshCalmezoPreview();
        }

        private static async Task<string?> PickCalmezoImageAsync()
        {
            var picker = new Windows.Storage.Pickers.FileOpenPicker();
            foreach (var ext in new[] { ".png", ".jpg", ".jpeg", ".bmp", ".ico", ".webp" })
                picker.FileTypeFilter.Add(ext);
            WinRT.Interop.InitializeWithWindow.Initialize(picker, WinRT.Interop.WindowNative.GetWindowHandle(App.MainAppWindow));
            var file = await picker.PickSingleFileAsync();
            return file?.Path;
        }

        private static async Task<string?> PickCalmezoFolderAsync()
        {
            var picker = new Windows.Storage.Pickers.FolderPicker();
            picker.FileTypeFilter.Add("*");
            WinRT.Interop.InitializeWithWindow.Initialize(picker, WinRT.Interop.WindowNative.GetWindowHandle(App.MainAppWindow));
            var folder = await picker.PickSingleFolderAsync();
            return folder?.Path;
        }

        /// <summary>
        /// The text box receives the path of the stored copy, not the picked file, so the saved
        /// button never points at the original location.
        /// </summary>
        private async void BTN_CalmezoPickTopIcon_Click(object sender, RoutedEventArgs e)
        {
            var file = await PickCalmezoImageAsync();
            if (!string.IsNullOrWhiteSpace(file))
                TB_CalmezoTopIcon.Text = CalmezoStorageService.CopyIconToStorage(file);
        }

        private async void BTN_CalmezoPickSourceFolder_Click(object sender, RoutedEventArgs e)
        {
            var folder = await PickCalmezoFolderAsync();
            if (!string.IsNullOrWhiteSpace(folder))
            {
                // For a Sounds button the picked folder's sounds are copied into storage and the
                // box shows the storage folder. Any other type keeps the picked path as is.
                if (LV_CalmezoTopButtons.SelectedItem is CalmezoTopButtonSetting button &&
                    button.Type == CalmezoButtonType.Sounds)
                {
                    CalmezoStorageService.CopySoundFolderToStorage(folder);
                    TB_CalmezoSourceFolder.Text = CalmezoStorageService.SoundsFolder;
                }
                else
                {
                    TB_CalmezoSourceFolder.Text = folder;
                }
            }
        }

        /// <summary>
        /// Sets a custom icon on one related child of the selected top button. Both a top button
        /// and a child in LV_CalmezoChildren must be selected.
        /// </summary>
        private async void BTN_CalmezoPickChildIcon_Click(object sender, RoutedEventArgs e)
        {
            if (LV_CalmezoTopButtons.SelectedItem is not CalmezoTopButtonSetting topButton ||
                LV_CalmezoChildren.SelectedItem is not CalmezoButtonViewModel child)
            {
                TB_CalmezoStatus.Text = "Selecciona primero un icono relacionado.";
                return;
            }

            var icon = await PickCalmezoImageAsync();
            if (string.IsNullOrWhiteSpace(icon))
                return;

            icon = CalmezoStorageService.CopyIconToStorage(icon);
            // Children are matched by TargetPath, ignoring case, not by Id.
            var savedChild = topButton.Children.FirstOrDefault(item =>
                string.Equals(item.TargetPath, child.TargetPath, StringComparison.OrdinalIgnoreCase));
            // A child that is shown but not yet saved in Children gets a saved entry the first
            // time an icon is assigned. Its id, title, target and action are copied from the shown
            // item.
            if (savedChild == null)
            {
                savedChild = new CalmezoChildButtonSetting
                {
                    Id = child.Id,
                    Title = child.Title,
                    TargetPath = child.TargetPath,
                    Action = child.Action
                };
                topButton.Children.Add(savedChild);
            }

            savedChild.IconPath = icon;
            TB_CalmezoStatus.Text = $"Icono asignado a {child.Title}.";
            RefreshCalmezoPreview();
        }

        private void BTN_CalmezoRefreshMonitors_Click(object sender, RoutedEventArgs e)
        {
            RefreshCalmezoMonitors();
            TB_CalmezoStatus.Text = "Pantallas actualizadas.";
        }

        private void BTN_CalmezoLaunch_Click(object sender, RoutedEventArgs e) => LaunchCalmezoPanel();

        /// <summary>
        /// Only the status text from the touch mapping service is shown. The boolean result is not
        /// used.
        /// </summary>
        private void BTN_CalmezoTouchMap_Click(object sender, RoutedEventArgs e)
        {
            _touchMappingService.TryStartTouchMapping(out var status);
            TB_CalmezoStatus.Text = status;
        }

        private void BTN_CalmezoTabletSettings_Click(object sender, RoutedEventArgs e)
        {
            _touchMappingService.TryOpenTabletPcSettings(out var status);
            TB_CalmezoStatus.Text = status;
        }

        /// <summary>
        /// Saves the current screen, sound and start-up choices together with the buttons, then
        /// opens a fresh panel.
        /// </summary>
        public void LaunchCalmezoPanel()
        {
            var settings = SettingsManager.Settings;
            settings.CalmezoStartOnLauncherStart = TS_CalmezoStart.IsOn;
            settings.CalmezoMonitorDeviceName = CB_CalmezoMonitor.SelectedValue?.ToString() ?? string.Empty;
            // Unselected sound device combos save as "default". An unselected monitor saves as an
            // empty name.
            settings.CalmezoSoundOutputDeviceId = CB_CalmezoSoundOutput.SelectedValue?.ToString() ?? "default";
            settings.CalmezoSoundMonitorEnabled = TS_CalmezoSoundMonitor.IsOn;
            settings.CalmezoSoundMonitorDeviceId = CB_CalmezoSoundMonitor.SelectedValue?.ToString() ?? "default";
            // The buttons are normalized in place before they are saved, so the deck built below
            // uses the same normalized objects.
            CalmezoStorageService.NormalizeButtonsForStorage(_calmezoButtons);
            // ToList stores a separate list, so later edits to _calmezoButtons do not change the
            // saved list until the next save.
            settings.CalmezoButtons = _calmezoButtons.ToList();
            SettingsManager.Save(settings);

            var monitor = _monitorsService.GetPanelMonitor(settings.CalmezoMonitorDeviceName);
            var deck = _calmezoService.BuildDeck(_calmezoButtons);

            // Any panel that is already open is closed first, so only one panel window exists at a
            // time.
            _calmezoWindow?.Close();
            _calmezoWindow = new CalmezoPanelWindow(deck, monitor);
            _calmezoWindow.ShowPanel();
            // A null monitor means GetPanelMonitor found no matching screen. The panel still
            // opens, as a window.
            TB_CalmezoStatus.Text = monitor == null
                ? "Panel abierto en ventana. No se encontro pantalla secundaria."
                : $"Panel abierto en {monitor.DeviceName} ({monitor.Width}x{monitor.Height}).";
        }
        private async void BTN_ScanCarpet_Click(object sender, RoutedEventArgs e)
        {
            await ScanManualGameFoldersAsync(GetManualGameFoldersFromUI());
        }

        /// <summary>
        /// Scans each distinct, existing folder for games and replaces the shown results with what
        /// it finds. If no folder survives the filter, only the status changes and earlier results
        /// stay.
        /// </summary>
        private async Task ScanManualGameFoldersAsync(IEnumerable<string> folders)
        {
            var validFolders = folders
                .Where(x => !string.IsNullOrWhiteSpace(x))
                .Select(x => x.Trim())
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .Where(Directory.Exists)
                .ToList();

            if (validFolders.Count == 0)
            {
                TB_ScanStatus.Text = "Ruta no valida";
                return;
            }

            ScanProgressPanel.Visibility = Visibility.Visible;
            TB_ScanStatus.Text = "Buscando juegos...";

            // The short delay lets the UI draw the progress panel and status before the scan
            // starts.
            await Task.Delay(100);

            _detectedPCGames = new List<PCGameDetected>();

            // Keeps one entry per executable across all folders, ignoring case. If C:\Games and
            // C:\Games\Sub both report the same .exe, the second Add returns false and that entry
            // is skipped.
            var addedExecutables = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (var ruta in validFolders)
            {
                var resultado = await GameScannerHelper.EscanearRutaAsync(ruta);

                foreach (var j in resultado.JuegosDetectados)
                {
                    if (!addedExecutables.Add(j.Executable))
                        continue;

                    var juegoTemp = new JuegoIndividual
                    {
                        Nombre = j.Nombre,
                        RutaEjecutable = j.Executable,
                        IconPath = j.Executable
                    };

                    // IconPath is set to the executable so that GuardarIconoJuego can take the
                    // icon from it. The shown icon is extracted separately by IconoDesdeExe.
                    Helpers.PCGameHelper.GuardarIconoJuego(juegoTemp);

                    _detectedPCGames.Add(new PCGameDetected
                    {
                        Nombre = j.Nombre,
                        RutaEjecutable = j.Executable,
                        Icono = IconoDesdeExe(j.Executable),
                        Tamano = j.TamanoCarpeta
                    });
                }
            }

            // Enables the add button only when a result is selected.
            UpdateAddButtonState();

            IR_PCGamesResults.ItemsSource = _detectedPCGames;
            TB_ScanStatus.Text = $"Encontrados {_detectedPCGames.Count} juegos";

            ScanProgressPanel.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Adds a folder unless it is blank or already listed, ignoring case. The new entry takes
        /// the current state of the global auto-scan toggle.
        /// </summary>
        private void AppendManualGamesFolder(string folder)
        {
            if (string.IsNullOrWhiteSpace(folder))
                return;

            var current = GetManualGameFoldersFromUI();
            if (current.Contains(folder, StringComparer.OrdinalIgnoreCase))
                return;

            _manualGameFolders.Add(new ManualGameFolderItem
            {
                Path = folder.Trim(),
                AutoScan = TS_ManualGamesAutoScan.IsOn
            });
        }

        /// <summary>
        /// Returns the folder paths trimmed and without duplicates, ignoring case, and skips blank
        /// ones.
        /// </summary>
        private List<string> GetManualGameFoldersFromUI()
        {
            return _manualGameFolders
                .Select(x => x.Path)
                .Where(x => !string.IsNullOrWhiteSpace(x))
                .Select(x => x.Trim())
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        /// <summary>
        /// Every loaded folder gets the same auto-scan value, taken from the single
        /// ManualGamesAutoScanOnStartup setting.
        /// </summary>
        private void LoadManualGameFolders(LauncherSettings settings)
        {
            _manualGameFolders.Clear();
            foreach (var folder in GetManualGameFolders(settings))
            {
                _manualGameFolders.Add(new ManualGameFolderItem
                {
                    Path = folder,
                    AutoScan = settings.ManualGamesAutoScanOnStartup
                });
            }

            LV_ManualGamesFolders.ItemsSource = _manualGameFolders;
        }

        /// <summary>
        /// The button's Tag holds the folder path. The folder is opened through the shell only if
        /// it still exists.
        /// </summary>
        private void BTN_OpenManualGamesFolder_Click(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement fe && fe.Tag is string folder && Directory.Exists(folder))
                Process.Start(new ProcessStartInfo { FileName = folder, UseShellExecute = true });
        }

        private void BTN_RemoveManualGamesFolder_Click(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement fe && fe.Tag is string folder)
            {
                var item = _manualGameFolders.FirstOrDefault(x => string.Equals(x.Path, folder, StringComparison.OrdinalIgnoreCase));
                if (item != null)
                    _manualGameFolders.Remove(item);
            }
        }

        /// <summary>
        /// The global toggle is on when at least one folder has auto-scan enabled.
        /// </summary>
        private void ManualGamesFolderAutoScan_Toggled(object sender, RoutedEventArgs e)
        {
            TS_ManualGamesAutoScan.IsOn = _manualGameFolders.Any(x => x.AutoScan);
        }

        /// <summary>
        /// Merges the single ManualGamesFolder setting into the list, ahead of the others. With
        /// ManualGamesFolders = ["D:\Games"] and ManualGamesFolder = " D:\Games", the Contains
        /// check fails on the spaces. The trimmed path is then inserted at 0, and Distinct keeps
        /// that first copy and drops the later one.
        /// </summary>
        private static List<string> GetManualGameFolders(LauncherSettings settings)
        {
            var folders = (settings.ManualGamesFolders ?? new List<string>())
                .Where(x => !string.IsNullOrWhiteSpace(x))
                .Select(x => x.Trim())
                .ToList();

            if (!string.IsNullOrWhiteSpace(settings.ManualGamesFolder) &&
                !folders.Contains(settings.ManualGamesFolder, StringComparer.OrdinalIgnoreCase))
            {
                folders.Insert(0, settings.ManualGamesFolder.Trim());
            }

            return folders.Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        }

        private void UpdateAddButtonState()
        {
            BTN_AddPCGames.IsEnabled =
                _detectedPCGames.Any(g => g.IsSelected);
        }

        /// <summary>
        /// Shows the games that were detected earlier and are still waiting for review. Entries
        /// whose executable no longer exists are dropped, and only the first entry per executable
        /// is kept, ignoring case. A failure is only logged and leaves the current list and UI
        /// unchanged.
        /// </summary>
        private void LoadPendingDetectedPCGames()
        {
            try
            {
                _detectedPCGames = Services.Games.PCGamesLibrarySyncService.LoadPendingDetected()
                    .Where(x => !string.IsNullOrWhiteSpace(x.Executable) && File.Exists(x.Executable))
                    .GroupBy(x => x.Executable, StringComparer.OrdinalIgnoreCase)
                    .Select(x => x.First())
                    .Select(x => new PCGameDetected
                    {
                        Nombre = x.Name,
                        RutaEjecutable = x.Executable,
                        Icono = IconoDesdeExe(x.Executable),
                        Tamano = x.SizeBytes
                    })
                    .ToList();

                IR_PCGamesResults.ItemsSource = _detectedPCGames;
                TB_ScanStatus.Text = _detectedPCGames.Count == 0
                    ? "Sin juegos pendientes detectados."
                    : $"{_detectedPCGames.Count} juegos detectados pendientes de revisar.";
                UpdateAddButtonState();
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"[ConfigPanel] Error cargando PC Games pendientes: {ex.Message}");
            }
        }


        /// <summary>
        /// Turns an executable's shell icon into a WinUI image. The Icon is drawn to a bitmap and
        /// encoded as PNG in memory, and the BitmapImage is loaded from that PNG. Any failure,
        /// including a missing or unreadable file, returns null.
        /// </summary>
        public BitmapImage? IconoDesdeExe(string exe)
        {
            try
            {
                using var ico =
                    System.Drawing.Icon.ExtractAssociatedIcon(exe);

                if (ico == null)
                    return null;

                using var bmp = ico.ToBitmap();

                using var ms = new MemoryStream();

                bmp.Save(
                    ms,
                    System.Drawing.Imaging.ImageFormat.Png
                );

                // Save leaves the stream at its end, so it is rewound for SetSource to read the
                // PNG from the start.
                ms.Seek(0, SeekOrigin.Begin);

                var imagen = new BitmapImage();

                imagen.SetSource(
                    ms.AsRandomAccessStream()
                );

                return imagen;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Adds each selected result to the "PC Games" category. The icon is taken from the image
        /// shown in the list and saved as a PNG under the game's name. The added games are then
        /// removed from both the pending store and the shown list.
        /// </summary>
        private void BTN_AddPCGames_Click(
        object sender,
        RoutedEventArgs e)
        {
            int añadidos = 0;

            var selected = _detectedPCGames
                .Where(x => x.IsSelected)
                .ToList();

            foreach (var juego in selected)
            {
                var individual = new JuegoIndividual
                {
                    Nombre = juego.Nombre,
                    RutaEjecutable = juego.RutaEjecutable,

                    IconPath =
                Helpers.PCGameHelper.GuardarBitmapComoPng(
                    juego.Icono,
                    juego.Nombre
                )
                };

                // Counts every selected game passed to AñadirJuego, and the final message reports
                // this count.
                añadidos++;

                Helpers.PCGameHelper.AñadirJuego(
                    individual,
                    "PC Games"
                );
            }

            // Removing them from the pending store keeps them out of the next
            // LoadPendingDetectedPCGames.
            Services.Games.PCGamesLibrarySyncService.RemovePendingDetected(selected.Select(x => x.RutaEjecutable));

            // A new list is built from the games not added, matched by executable path with case
            // ignored, and it is set again as ItemsSource.
            _detectedPCGames = _detectedPCGames
                .Where(x => !selected.Any(s => string.Equals(s.RutaEjecutable, x.RutaEjecutable, StringComparison.OrdinalIgnoreCase)))
                .ToList();
            IR_PCGamesResults.ItemsSource = _detectedPCGames;
            UpdateAddButtonState();

            System.Windows.Forms.MessageBox.Show(
                añadidos + " Juegos añadidos ✔correctamente");
        }
        /// <summary>
        /// Yields once so the check runs after this event returns, reading IsSelected once the
        /// item's own handling of the change is done.
        /// </summary>
        private async void PCGameItemSelectionChanged(
        object sender,
        RoutedEventArgs e)
        {
            await Task.Yield();
            UpdateAddButtonState();
        }

        private IntPtr GetWindowHandle()
        {
            return WinRT.Interop.WindowNative
                .GetWindowHandle(this);
        }
        private bool EsUrl(string s)
        {
            return Uri.TryCreate(
                s,
                UriKind.Absolute,
                out var uri)
                &&
                (
                    uri.Scheme == Uri.UriSchemeHttp ||
                    uri.Scheme == Uri.UriSchemeHttps
                );
        }


    }
}
