/*
 * Wires the dock-background controls to the shared _settings object, handles buttons on
 * generated-torrent rows, and lets the user pick an avatar image or a games folder. The main flow
 * starts from a generated .torrent file. A dialog collects metadata, then the torrent is copied
 * under a new random id, an optional cover is stored beside it, and a JSON metadata file is
 * written. The torrent is then registered for download and/or shared, depending on the dialog
 * flags. Most handlers are async void and catch their own exceptions, logging them or showing a
 * message box.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text.Json;
using System.Threading.Tasks;
using LandaBex.Helpers;
using LandaBex.Models;
using LandaBex.Services;
using LandaBex.Views.Popups;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using WinRT.Interop;

namespace LandaBex.Views.Panels
{
    public sealed partial class ConfigPanel : Page
    {
        // Enlaces bidireccionales del fondo del dock: ajuste automático y altura
        private void EnlazarFondoDock(CheckBox chkAutoSize, Slider sliderAltura)
        {
            // Initial values are pushed only when settings exist, but the callbacks below are
            // registered regardless. The slider is therefore still enabled or disabled as the
            // checkbox changes.
            if (_settings != null)
            {
                // This runs before the callback is registered, so loading the value does not write
                // it back to settings.
                chkAutoSize.IsChecked = _settings.DockFondoAutoSize;
                sliderAltura.IsEnabled = !_settings.DockFondoAutoSize;
                sliderAltura.Value = _settings.DockFondoHeight;
            }
            // A checked box means auto-size and disables the slider. Unchecked or null
            // (indeterminate) enables the slider and stores false.
            chkAutoSize.RegisterPropertyChangedCallback(ToggleButton.IsCheckedProperty, (s, p) =>
            {
                sliderAltura.IsEnabled = chkAutoSize.IsChecked != true;
                if (_settings != null)
                    _settings.DockFondoAutoSize = chkAutoSize.IsChecked == true;
            });
            // The value is truncated when stored, so 57.8 is saved as 57.
            sliderAltura.RegisterPropertyChangedCallback(RangeBase.ValueProperty, (s, p) =>
            {
                if (_settings != null)
                    _settings.DockFondoHeight = (int)sliderAltura.Value;
            });
        }
        /// <summary>
        /// Shows AddTorrentDialog preloaded with the given .torrent path and persists files only
        /// when the primary button is chosen. Exceptions from copying, image handling or sharing
        /// propagate to the caller.
        /// </summary>
        private async Task AbrirAddTorrentDialogConRutaAsync(string rutaTorrentOriginal)
        {
            // Abrir el AddTorrentDialog con la ruta del torrent pre-cargada
            var dialog = new AddTorrentDialog(rutaTorrentOriginal, this.XamlRoot); // ✅ Pasar ruta inicial
            var dialogResult = await dialog.ShowAsync();
            // Any other result leaves the disk untouched.
            if (dialogResult == ContentDialogResult.Primary)
            {
                // Generar ID
                string torrentId = Random.Shared.NextInt64(1, long.MaxValue).ToString();
                // Copiar torrent a carpeta torrents
                string rutaTorrentFinal = TorrentPaths.GetTorrentFile(torrentId);
                // Overwrite is allowed, and the original generated file stays where it was.
                File.Copy(rutaTorrentOriginal, rutaTorrentFinal, true);
                // Procesar portada si se seleccionó imagen
                string portadaFileName = "";
                // The cover is optional. An empty or whitespace path leaves portadaFileName empty,
                // which becomes "" in the JSON.
                if (!string.IsNullOrWhiteSpace(dialog.ImagenPath))
                {
                    string imagenFinal;
                    // URLs are downloaded on a background thread so the UI thread is not blocked.
                    // A path that is neither a URL nor an existing file throws after the torrent
                    // has already been copied.
                    if (EsUrl(dialog.ImagenPath)) // ✅ Acceso directo
                        imagenFinal = await Task.Run(() => DescargarImagenTemporal(dialog.ImagenPath));
                    else if (File.Exists(dialog.ImagenPath))
                        imagenFinal = CrearPortada200x300DesdeArchivo(dialog.ImagenPath);
                    else
                        throw new FileNotFoundException("La imagen no existe", dialog.ImagenPath);
                    // The extension comes from the processed image, not from the dialog's path, so
                    // the stored name follows whatever file the helper produced.
                    string extension = Path.GetExtension(imagenFinal);
                    portadaFileName = TorrentPaths.GetTorrentImage(torrentId, extension);
                    // Ensures the destination folder exists before copying.
                    Directory.CreateDirectory(Path.GetDirectoryName(portadaFileName));
                    File.Copy(imagenFinal, portadaFileName, true);
                }
                // Guardar JSON
                string json = TorrentPaths.GetTorrentJson(torrentId);
                // The property names become JSON keys. The JSON keeps only file names, not full
                // paths, and the "Sin categoría" choice is stored as an empty category.
                var meta = new
                {
                    Id = torrentId,
                    Titulo = dialog.Titulo,
                    PortadaFile = string.IsNullOrWhiteSpace(portadaFileName)
                        ? ""
                        : Path.GetFileName(portadaFileName),
                    TorrentFile = Path.GetFileName(rutaTorrentFinal),
                    Categoria = dialog.CategoriaSeleccionada == "Sin categoría"
                        ? ""
                        : dialog.CategoriaSeleccionada,
                    Tipo = dialog.TipoSeleccionado,
                    ArchivoPadreId = dialog.ArchivoPadreId,
                    NoDescargar = dialog.NoDescargar,
                    Compartir = dialog.Compartir
                };
                string jsonContent = JsonSerializer.Serialize(
                    meta,
                    new JsonSerializerOptions { WriteIndented = true }
                );
                // Written after the copies, so the JSON refers to files that are already on disk.
                System.IO.File.WriteAllText(json, jsonContent);
                string folder = TorrentPaths.GetTorrentDownloadFolder(torrentId);
                // ✅ REGISTRAR EN TorrentService para que aparezca en la lista
                // Solo registrar descargas reales
                string Tipotorrent = dialog.TipoSeleccionado;
                string Archivopadreid = dialog.ArchivoPadreId;
                // Torrents marked NoDescargar get only their files and JSON, with no entry in
                // TorrentService. Sharing below does not depend on this flag.
                if (!dialog.NoDescargar)
                {
                    string folderavatar = TorrentPaths.GetTorrentDownloadFolder(torrentId);

                    // A new download starts with zero counters and a placeholder time. ImageUrl
                    // holds the full cover path, or empty, unlike the JSON, which keeps only the
                    // file name.
                    var td = new TorrentDownload
                    {
                        Id = torrentId,
                        Title = dialog.Titulo,
                        ImageUrl = portadaFileName,
                        TorrentFilePath = rutaTorrentFinal,
                        Seeds = 0,
                        Peers = 0,
                        Progress = 0,
                        TimeRemaining = "--:--:--",
                        Category = dialog.CategoriaSeleccionada == "Sin categoría"
                            ? ""
                            : dialog.CategoriaSeleccionada
                    };
                    TorrentService.RegistrarTorrent(td);
                }
                // ✅ Si el torrent debe compartirse, enviarlo al servidor
                if (dialog.Compartir)
                {
                    // This separate object for sharing carries ArchivoPadreId and Tipo, which the
                    // registered download does not set.
                    var torrentDownload = new TorrentDownload
                    {
                        Id = torrentId.ToString(),
                        Title = dialog.Titulo,
                        ImageUrl = portadaFileName,
                        Category = dialog.CategoriaSeleccionada == "Sin categoría"
                            ? ""
                            : dialog.CategoriaSeleccionada,
                        ArchivoPadreId = Archivopadreid,
                        Tipo = Tipotorrent
                    };
                    // Awaited, so a failure while sharing propagates out of this method.
                    await Compartir(torrentDownload);
                }
            }
        }
        private async void BtnAbrirYaGenerados_Click(object sender, RoutedEventArgs e) // ✅ Método async
        {
            // The clicked row's DataContext identifies the generation item. Any other sender or
            // data context yields null, and nothing happens.
            var dataContext = (sender as FrameworkElement)?.DataContext;
            var gen = dataContext as TorrentGenerationItem; // ✅ Usar as TorrentGenerationItem
            // Requires the output file to exist, so a row without a finished file does nothing.
            if (gen != null && !string.IsNullOrWhiteSpace(gen.RutaSalida) && File.Exists(gen.RutaSalida))
            {
                // ✅ Usar el método auxiliar con await
                try
                {
                    await AbrirAddTorrentDialogConRutaAsync(gen.RutaSalida);
                }
                catch (Exception ex)
                {
                    // Errors are only written to debug output.
                    Debug.WriteLine("❌ Error añadiendo torrent: " + ex.Message);
                }
            }
        }
        private async void BtnEjecutarTorrent_Click(object sender, RoutedEventArgs e)
        {
            var dataContext = (sender as FrameworkElement)?.DataContext;
            var gen = dataContext as TorrentGenerationItem; // ✅ Usar as TorrentGenerationItem
            // Hands the clicked row's item to EjecutarGeneracionAsync.
            if (gen != null)
            {
                // ✅ Usar el método auxiliar con await
                await EjecutarGeneracionAsync(gen);
            }
        }
        private async void BtnChangeAvatar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FileOpenPicker picker = new();
                picker.FileTypeFilter.Add(".png");
                picker.FileTypeFilter.Add(".jpg");
                picker.FileTypeFilter.Add(".jpeg");
                // In a desktop WinUI app the picker must be tied to the main window handle before
                // it can be shown.
                IntPtr hWnd = WindowNative.GetWindowHandle(App.MainAppWindow);
                InitializeWithWindow.Initialize(picker, hWnd);
                StorageFile? file = await picker.PickSingleFileAsync();
                // A null result means the user cancelled, and the avatar is left as it was.
                if (file == null)
                    return;
                // Convertir a byte[]
                IBuffer buffer = await FileIO.ReadBufferAsync(file);
                // Copies the buffer into a memory stream to obtain the raw bytes for the base64
                // string.
                using (Stream stream = buffer.AsStream())
                using (var memoria = new MemoryStream())
                {
                    await stream.CopyToAsync(memoria);
                    byte[] bytes = memoria.ToArray();
                    // Convertir a BASE64
                    _avatarBase64 = Convert.ToBase64String(bytes);
                    // Mostrar en UI
                    var bmp = new BitmapImage();
                    // The file is opened a second time to decode the image for display,
                    // independent of the buffer read above.
                    using (IRandomAccessStream imgStream = await file.OpenAsync(FileAccessMode.Read))
                        bmp.SetSource(imgStream);
                    // _avatarBase64 is assigned before this point, so it already holds the new
                    // image even if displaying it fails.
                    IMG_UserAvatar.Source = bmp;
                }
                Debug.WriteLine("✔ Avatar cargado (base64 listo)");
            }
            catch (Exception ex)
            {
                // Failures are only logged, and the previous avatar stays on screen.
                Debug.WriteLine("❌ Error cambiando avatar: " + ex.Message);
            }
        }
        private async void BtnPickTorrentGamesFolder_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var picker = new Windows.Storage.Pickers.FolderPicker();
                var hWnd = WinRT.Interop.WindowNative.GetWindowHandle(App.MainAppWindow);
                WinRT.Interop.InitializeWithWindow.Initialize(picker, hWnd);
                // Returns null when the user cancels.
                var folder = await picker.PickSingleFolderAsync();
                // The chosen path only fills the text box and is not saved here.
                if (folder != null)
                    TB_ManualGamesFolder.Text = folder.Path;
            }
            catch (Exception ex)
            {
                // Errors are shown in a Windows Forms message box rather than a WinUI dialog.
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }
    }
}
