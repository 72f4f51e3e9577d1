/*
 * Platform-compatibility warnings (CA1416) are silenced for the whole file. The handlers below run
 * the settings page's actions: importing a torrent through AddTorrentDialog, adding an extra games
 * folder, loading an avatar, sending a .dat theme to the attached panel, and rerunning torrent
 * generation. An import copies the .torrent into the cache under a fresh random id. Under that
 * same id it stores an optional cover and a JSON metadata file. It then hands TorrentDownload
 * objects to TorrentService for downloading and to Compartir for sharing. Every picker is tied to
 * the main window handle before it is shown.
 */
#pragma warning disable CA1416
using HtmlAgilityPack;
using LandaBex.Helpers;
using LandaBex.Models;
using LandaBex.Services;
using LandaBex.Views.Popups;
using LibreHardwareMonitor.Hardware;
using MonoTorrent;
using MonoTorrent.Client;
using Newtonsoft.Json;
using NvAPIWrapper.GPU;
using System.Diagnostics;
using System.Management;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using Microsoft.UI.Input;
using Microsoft.UI.Text;
using Microsoft.UI.Windowing;
using WinRT.Interop;
using Windows.Foundation.Metadata;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.UI;
using Windows.UI.ApplicationSettings;
using InputSystemCursor = Microsoft.UI.Input.InputSystemCursor;
using InputSystemCursorShape = Microsoft.UI.Input.InputSystemCursorShape;
using WinTextAlignment = Microsoft.UI.Xaml.TextAlignment;
using WinColors = Microsoft.UI.Colors;
using WinControls = Microsoft.UI.Xaml.Controls;
using WinController = Microsoft.UI.Xaml.Controls.Control;
using WinPage = Microsoft.UI.Xaml.Controls.Page;
using WinTextBlock = Microsoft.UI.Xaml.Controls.TextBlock;
using WinMedia = Microsoft.UI.Xaml.Media;
using WinVAlign = Microsoft.UI.Xaml.VerticalAlignment;
using WinHAlign = Microsoft.UI.Xaml.HorizontalAlignment;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.Win32;
using System;
using System.IO;
using System.Threading.Tasks;

namespace LandaBex.Views.Panels;

public sealed partial class ConfigPanel : WinPage
{
    /// <summary>
    /// Nothing is written unless the dialog closes with the primary button. Exceptions are not
    /// caught here, so a failing step stops every later step and reaches the caller.
    /// </summary>
    private async Task AbrirAddTorrentDialogConRutaAsync(string rutaTorrentOriginal)
    {
        var dialog = new AddTorrentDialog(rutaTorrentOriginal, this.XamlRoot);

        var result = await dialog.ShowAsync();

        if (result == WinControls.ContentDialogResult.Primary)
        {
            // 1) Generar id único para esta importación
            string id = Random.Shared.NextInt64(1, long.MaxValue).ToString();

            // 2) Copiar TorrentManual en Cache del config
            string dstTorrent = TorrentPaths.GetTorrentFile(id);
            // The .torrent is copied before the cover is handled, so a missing cover image aborts
            // the import after the cache copy already exists and before any JSON is written.
            File.Copy(rutaTorrentOriginal, dstTorrent, overwrite: true);

            // 3) Portada (descargar si URL, crear 200x300 si archivo)
            string rutaPortadaFinal = "";
            // The cover is optional. An empty path leaves rutaPortadaFinal as "", which becomes
            // Image "" in the JSON and ImageUrl "" in the task.
            if (!string.IsNullOrWhiteSpace(dialog.ImagenPath))
            {
                string tempImg;
                // A URL goes to the download helper and an existing local file goes to the 200x300
                // resizer. Any other text throws FileNotFoundException.
                if (EsUrl(dialog.ImagenPath))
                    tempImg = await Task.Run(() => DescargarImagenTemporal(dialog.ImagenPath));
                else if (File.Exists(dialog.ImagenPath))
                    tempImg = CrearPortada200x300DesdeArchivo(dialog.ImagenPath);
                else
                    throw new FileNotFoundException("La imagen no existe", dialog.ImagenPath);

                // The stored cover keeps the extension of the temporary file. For example, a temp
                // file ending in ".png" is saved at GetTorrentImage(id, ".png").
                var ext = Path.GetExtension(tempImg);
                rutaPortadaFinal = TorrentPaths.GetTorrentImage(id, ext);
                // The cover folder is created first, because File.Copy does not create missing
                // directories.
                Directory.CreateDirectory(Path.GetDirectoryName(rutaPortadaFinal)!);
                File.Copy(tempImg, rutaPortadaFinal, overwrite: true);
            }

            // 4) Crear carpeta Descargas/Torrents/id (si quieres vacía) y Cache/json/{id}.json
            string jsonPath = TorrentPaths.GetTorrentJson(id);

            // Image and TorrentFile hold only file names, not full paths, so readers must rebuild
            // paths from the cache folders. The "Sin categoría" choice is stored as an empty
            // Category.
            var tipoTorrent = new
            {
                Id = id,
                Title = dialog.Titulo,
                Image = string.IsNullOrWhiteSpace(rutaPortadaFinal) ? "" : Path.GetFileName(rutaPortadaFinal),
                TorrentFile = Path.GetFileName(dstTorrent),
                Category = dialog.CategoriaSeleccionada == "Sin categoría" ? "" : dialog.CategoriaSeleccionada,
                Tipo = dialog.TipoSeleccionado,
                ArchivoPadreId = dialog.ArchivoPadreId,
                NoDescargar = dialog.NoDescargar,
                Compartir = dialog.Compartir
            };
            // No naming policy is set, so the JSON keys keep the PascalCase property names
            // declared above.
            string jsonData = System.Text.Json.JsonSerializer.Serialize(tipoTorrent, new System.Text.Json.JsonSerializerOptions { WriteIndented = true });
            File.WriteAllText(jsonPath, jsonData);

            // 5) (Opcional) asegurar carpeta destino en Descargas/Torrents/{id}
            _ = TorrentPaths.GetTorrentDownloadFolder(id); // solo para crearla

            var tipoSeleccionado = dialog.TipoSeleccionado;
            var archivoPadreId = dialog.ArchivoPadreId;

            // 6) Añadir a UI
            if (!dialog.NoDescargar)
            {
                // This is the same folder already created by the earlier GetTorrentDownloadFolder
                // call.
                var destinoCarpeta = TorrentPaths.GetTorrentDownloadFolder(id);
                // The download task starts with zero seeds, peers and progress and a placeholder
                // time. It is skipped entirely when NoDescargar is set.
                var nuevaTarea = new TorrentDownload
                {
                    Id = id,
                    Title = dialog.Titulo,
                    ImageUrl = rutaPortadaFinal,
                    TorrentFilePath = dstTorrent,
                    Seeds = 0,
                    Peers = 0,
                    Progress = 0,
                    TimeRemaining = "--:--:--",
                    Category = dialog.CategoriaSeleccionada == "Sin categoría" ? "" : dialog.CategoriaSeleccionada
                };
                TorrentService.RegistrarTorrent(nuevaTarea);
            }



            // Sharing does not depend on NoDescargar, so an import can register a download, share,
            // do both, or do neither. When both happen, two TorrentDownload objects carry the same
            // id.
            if (dialog.Compartir)
            {
                var tareaEnCada = new TorrentDownload
                {
                    Id = id.ToString(),
                    Title = dialog.Titulo,
                    ImageUrl = rutaPortadaFinal,
                    Category = dialog.CategoriaSeleccionada == "Sin categoría" ? "" : dialog.CategoriaSeleccionada,
                    ArchivoPadreId = archivoPadreId,
                    Tipo = tipoSeleccionado
                };
                // Sharing is awaited, so its exceptions surface through this method.
                await Compartir(tareaEnCada);
            }
        }
    }

    private async void BTN_AñadirTorrentDesdeLista_Click(object sender, RoutedEventArgs e)
    {
        // The clicked row's TorrentGenerationItem comes from the button's DataContext. A missing
        // item, an empty RutaSalida or a file that no longer exists makes the click do nothing.
        var item = (sender as FrameworkElement)?.DataContext as TorrentGenerationItem;
        if (item != null && !string.IsNullOrWhiteSpace(item.RutaSalida) && File.Exists(item.RutaSalida))
        {
            try
            {
                await AbrirAddTorrentDialogConRutaAsync(item.RutaSalida);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }
    }

    private async void BTN_BrowseManualGamesFolder_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            var folderPicker = new FolderPicker();
            // WinUI 3 pickers need an owner window handle through InitializeWithWindow before they
            // can be shown.
            var hwnd = WindowNative.GetWindowHandle(App.MainAppWindow);
            InitializeWithWindow.Initialize(folderPicker, hwnd);
            var folder = await folderPicker.PickSingleFolderAsync();
            // A null folder means the user cancelled, so nothing is appended.
            if (folder != null)
                AppendManualGamesFolder(folder.Path);
        }
        catch (Exception ex)
        {
            // Picker failures are reported in a Windows Forms message box.
            System.Windows.Forms.MessageBox.Show(ex.Message);
        }
    }
    // ===============================
    // 📸 CAMBIAR AVATAR
    // ===============================
    private async void BTN_CambiarAvatar_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            var picker = new FileOpenPicker();
            picker.FileTypeFilter.Add(".png");
            picker.FileTypeFilter.Add(".jpg");
            picker.FileTypeFilter.Add(".jpeg");

            var hwnd = WindowNative.GetWindowHandle(App.MainAppWindow);
            InitializeWithWindow.Initialize(picker, hwnd);

            var file = await picker.PickSingleFileAsync();
            // Cancelling the picker leaves the current avatar and _avatarBase64 unchanged.
            if (file == null) return;

            // 🔥 1) Convertir archivo a base64
            var buffer = await FileIO.ReadBufferAsync(file);
            using Stream fileStream = buffer.AsStream();

            using var ms = new MemoryStream();
            await fileStream.CopyToAsync(ms);

            // Guardas base64 en memoria (no se guarda físico)
            byte[] bytes = ms.ToArray();
            // The whole image is kept as Base64 only in _avatarBase64; nothing is written to disk
            // here.
            _avatarBase64 = Convert.ToBase64String(bytes);

            var bmp = new BitmapImage();
            // The preview is decoded from a second read stream of the same file.
            using var fs = await file.OpenAsync(FileAccessMode.Read);
            await bmp.SetSourceAsync(fs);
            IMG_UserAvatar.Source = bmp;


            Debug.WriteLine("✔ Avatar cargado (base64 listo)");
        }

        catch (Exception ex)
        {
            // Errors are only logged. A failure after the Base64 step leaves _avatarBase64 updated
            // while the preview still shows the old image.
            Debug.WriteLine("❌ Error cambiando avatar: " + ex.Message);
        }
    }

    private async void BTN_PanelSendTheme_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            var picker = new FileOpenPicker();
            picker.FileTypeFilter.Add(".dat");
            var hwnd = WindowNative.GetWindowHandle(App.MainAppWindow);
            InitializeWithWindow.Initialize(picker, hwnd);
            var file = await picker.PickSingleFileAsync();
            if (file is null) return;
            // The bar is reset before each send so that progress from an earlier send is not
            // shown.
            PB_PanelThemeProgress.Value = 0;
            UpdateSmartMonitorStatus("Enviando theme a la pantalla...");
            // Progress<int> is created on the UI thread, so its callbacks run there and can update
            // the bar and the status text.
            var progress = new Progress<int>(value =>
            {
                PB_PanelThemeProgress.Value = value;
                TB_PanelStatus.Text = $"Enviando theme: {value}%";
            });
            // The default token means the send cannot be cancelled from this page.
            await _panelManager.SendThemeAsync(file.Path, progress, true, default(CancellationToken));
            // The bar is set to 100 after completion even if the last report was lower.
            PB_PanelThemeProgress.Value = 100;
            UpdateSmartMonitorStatus("Theme enviado correctamente.");
        }
        catch (Exception ex)
        {
            // On failure the bar stays at its last reported value and the status shows the error
            // message.
            UpdateSmartMonitorStatus($"No se pudo enviar el theme: {ex.Message}");
        }
    }
    private async void BTN_ReintentarTorrent_Click(object sender, RoutedEventArgs e)
    {
        var item = (sender as FrameworkElement)?.DataContext as TorrentGenerationItem;
        if (item is not null)
        {
            // The same item is regenerated without checking its current state, so repeated clicks
            // start repeated runs.
            await EjecutarGeneracionAsync(item);
        }
    }
}
