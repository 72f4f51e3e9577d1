/*
 * Adds a local torrent and shares or manages community entries from this page. The add flow runs
 * in a fixed order: pick the file, confirm the dialog, copy the torrent under a fresh id, store an
 * optional cover, and write indented JSON metadata. It then optionally registers a download and
 * optionally shares the entry. Community cards animate in when loaded and fetch their cover bytes
 * once through _archivosApi. A shared flag keeps a second info dialog from opening, and admins can
 * delete entries from Archivos after a confirmation.
 */
using CommunityToolkit.WinUI.UI.Controls;
using LandaBex.Helpers;
using LandaBex.Models;
using LandaBex.Services;
using LandaBex.Views.Popups;
using Microsoft.UI.Composition;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Hosting;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text.Json;
using Windows.Storage;
using Windows.Storage.Pickers;
using WinIU3_Dalletro_Launcher.Services.Info;
using WinRT.Interop;

namespace LandaBex.Views.Panels;
public sealed partial class TorrentsPanel : Page, INotifyPropertyChanged
{
    /// <summary>
    /// Cancelling the picker or the dialog returns before anything is written to disk. Once
    /// confirmed, the torrent, image and JSON all share one id, and in-memory registration only
    /// follows after the metadata file is written.
    /// </summary>
    private async void BTN_AñadirTorrent_Click(object sender, RoutedEventArgs e)
    {
        var picker = new FileOpenPicker();
        picker.FileTypeFilter.Add(".torrent");

        // In a desktop WinUI app a picker must be initialised with the owning window handle before
        // it is shown, or PickSingleFileAsync fails.
        var hwnd = WindowNative.GetWindowHandle(App.MainAppWindow);
        InitializeWithWindow.Initialize(picker, hwnd);

        StorageFile file = await picker.PickSingleFileAsync();
        if (file == null)
            return;

        var torrentPath = file.Path;
        var dialog = new AddTorrentDialog(torrentPath, this.XamlRoot);
        var result = await dialog.ShowAsync();

        if (result != ContentDialogResult.Primary)
            return;

        // The "N" format gives 32 hex digits with no hyphens, and that one id names every file
        // stored for this torrent.
        var torrentId = Guid.NewGuid().ToString("N");
        var torrentExt = TorrentPaths.GetTorrentFile(torrentId);

        // 📄 copiar torrent
        File.Copy(torrentPath, torrentExt, overwrite: true);

        // 🖼️ guardar imagen si existe
        string savedImageName = "";

        // A path beginning with "http" in any letter case is treated as a URL. Anything else is
        // used only if it is an existing local file; otherwise the entry is stored without a cover.
        if (!string.IsNullOrWhiteSpace(dialog.ImagenPath) &&
            (dialog.ImagenPath.StartsWith("http", StringComparison.OrdinalIgnoreCase) ||
             File.Exists(dialog.ImagenPath)))
        {
            string tempPath;

            if (dialog.ImagenPath.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                tempPath = await Task.Run(() => DescargarImagenTemporal(dialog.ImagenPath));
            }
            else
            {
                if (!File.Exists(dialog.ImagenPath))
                    throw new FileNotFoundException("La imagen no existe", dialog.ImagenPath);

                tempPath = CrearPortada200x300DesdeArchivo(dialog.ImagenPath);
            }

            // The extension is read from the temporary copy rather than the source, so the stored
            // name follows whatever format the helper produced.
            var extFinal = Path.GetExtension(tempPath);

            savedImageName = TorrentPaths.GetTorrentImage(torrentId, extFinal);

            // The target folder is created first so the copy does not fail on a first use.
            Directory.CreateDirectory(Path.GetDirectoryName(savedImageName));

            File.Copy(tempPath, savedImageName, true);
        }

        var json = TorrentPaths.GetTorrentJson(torrentId);
        var tipoReal = dialog.TipoSeleccionado;
        var Padre = dialog.ArchivoPadreId;
        var NoDescargar = dialog.NoDescargar;
        // ⚙️ json
        var metadata = new
        {
            Id = torrentId,
            Title = dialog.Titulo,
            Image = string.IsNullOrWhiteSpace(savedImageName)
            ? ""
            : Path.GetFileName(savedImageName),

            TorrentFile = Path.GetFileName(torrentExt),
            Category = dialog.CategoriaSeleccionada == "Sin categoría"
            ? ""                     // guardar VACÍO
            : dialog.CategoriaSeleccionada,
            Tipo = dialog.TipoSeleccionado,
            ArchivoPadreId = dialog.ArchivoPadreId,
            NoDescargar = dialog.NoDescargar,
            Compartir = dialog.Compartir,
        };

        var jsonPath = Path.Combine(json);

        var jsonContent = JsonSerializer.Serialize(metadata, new JsonSerializerOptions
        {
            WriteIndented = true
        });

        File.WriteAllText(jsonPath, jsonContent);

        // 🖥️ UI solo si no marcó "No descargar"
        if (!dialog.NoDescargar)
        {
           var torrentsPath =  TorrentPaths.GetTorrentDownloadFolder(torrentId);
            var torrent = new TorrentDownload
            {
                Id = torrentId.ToString(),
                Title = dialog.Titulo,
                ImageUrl = savedImageName,
                TorrentFilePath = torrentExt,
                Seeds = 0,
                Peers = 0,
                Progress = 0,
                TimeRemaining = "--:--:--",
                Category = dialog.CategoriaSeleccionada == "Sin categoría"
                ? ""
                : dialog.CategoriaSeleccionada
            };

            _torrents.Add(torrent);
            _torrentsMaster.Add(torrent);
            TorrentService.RegistrarTorrent(torrent);
        }

        // Sharing builds its own item so that ArchivoPadreId and Tipo from the dialog travel with
        // it. The download item does not carry those fields.
        if (dialog.Compartir == true)
        {
            var archivo = new TorrentDownload
            {
                Id = torrentId.ToString(),
                Title = dialog.Titulo,
                ImageUrl = savedImageName,
                Category = dialog.CategoriaSeleccionada == "Sin categoría"
                ? ""
                : dialog.CategoriaSeleccionada,
                ArchivoPadreId = Padre,
                Tipo = tipoReal
            };
            await Compartir(archivo);
        }
    }
    /// <summary>
    /// Each card starts at opacity 0, scale 0.8 and offset 20 and animates to 1, 1 and 0 over 300
    /// ms. The cover is fetched only while item.Imagen is null, so a failed or empty download
    /// leaves it null and a later Loaded tries again.
    /// </summary>
    private async void Card_Loaded(object sender, RoutedEventArgs e)
    {
        // ✅ Animación UI (FUERA del try que puede dar error de imagen)
        if (sender is FrameworkElement fe)
        {
            var visual = ElementCompositionPreview.GetElementVisual(fe);
            var compositor = visual.Compositor;

            visual.Opacity = 0;

            var fadeIn = compositor.CreateScalarKeyFrameAnimation();
            fadeIn.InsertKeyFrame(1f, 1f);
            fadeIn.Duration = TimeSpan.FromMilliseconds(300);
            visual.StartAnimation("Opacity", fadeIn);

            // Centering the scale keeps the card growing from its middle; a 200×300 card scales
            // around (100, 150, 0).
            visual.CenterPoint = new Vector3(
                (float)fe.ActualWidth / 2,
                (float)fe.ActualHeight / 2,
                0);

            visual.Scale = new Vector3(0.8f, 0.8f, 1f);

            var scaleAnim = compositor.CreateVector3KeyFrameAnimation();
            scaleAnim.InsertKeyFrame(1f, new Vector3(1f, 1f, 1f));
            scaleAnim.Duration = TimeSpan.FromMilliseconds(300);
            visual.StartAnimation("Scale", scaleAnim);

            visual.Offset = new Vector3(0, 20, 0);

            var offsetAnim = compositor.CreateVector3KeyFrameAnimation();
            offsetAnim.InsertKeyFrame(1f, new Vector3(0, 0, 0));
            offsetAnim.Duration = TimeSpan.FromMilliseconds(300);
            visual.StartAnimation("Offset", offsetAnim);
        }

        // ✅ Conversión de imagen (separada)
        if (sender is FrameworkElement fe2 &&
            fe2.DataContext is CommunityDownloadItem item &&
            item.Imagen == null)
        {
            try
            {
                var bytes = await _archivosApi.DescargarImagenAsync(item.Id.ToString());

                if (bytes != null && bytes.Length > 0)
                {
                    // The stream is disposed only after SetSourceAsync has been awaited, so the
                    // bitmap has read the bytes before they go away.
                    using var ms = new MemoryStream(bytes);
                    var bmp = new BitmapImage();
                    await bmp.SetSourceAsync(ms.AsRandomAccessStream());

                    item.Imagen = bmp;
                }
            }
            catch
            {
                // ignorar error de imagen
            }
        }
    }
    /// <summary>
    /// The image's Tag carries the community item. The flag is set before the first await, so taps
    /// during the feedback or the open dialog return at once.
    /// </summary>
    private async void Imagen_Tapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
    {
        if (sender is Microsoft.UI.Xaml.Controls.Image img &&
            img.Tag is CommunityDownloadItem item)
        {
            var card = img.Parent as Microsoft.UI.Xaml.Controls.Border;
            if (_torrentInfoDialogOpen)
                return;

            _torrentInfoDialogOpen = true;

            await DoClickFeedbackAsync(card);

            try
            {
                var dialog = new ArchivoInfo(item)
                {
                    XamlRoot = this.XamlRoot
                };

                await dialog.ShowAsync();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Error abriendo info torrent: " + ex.Message);
            }
            finally
            {
                // Resetting in finally reopens the dialog path even when ShowAsync throws.
                _torrentInfoDialogOpen = false;
            }
        }
    }
    /// <summary>
    /// Runs only for admins and for menu items whose Tag holds a non-empty id, and that id is
    /// matched against the entries in Archivos.
    /// </summary>
    private async void MF_Eliminar_Click(object sender, RoutedEventArgs e)
    {
        if (Session.EsAdmin &&
            sender is MenuFlyoutItem item &&
            !string.IsNullOrEmpty(item.Tag?.ToString()))
        {
            // An id with no match in Archivos ends the handler before any dialog or API call.
            var archivo = Archivos.FirstOrDefault(x => x.Id.ToString() == item.Tag.ToString());
            if (archivo == null)
                return;

            // ✅ opcional: confirmar borrado
            var confirm = new ContentDialog
            {
                Title = "Eliminar archivo",
                Content = $"¿Seguro que quieres eliminar \"{archivo.Titulo}\"?",
                PrimaryButtonText = "Eliminar",
                CloseButtonText = "Cancelar",
                XamlRoot = this.XamlRoot
            };

            var result = await confirm.ShowAsync();
            if (result != ContentDialogResult.Primary)
                return;

            bool ok;
            try
            {
                ok = await _archivosApi.EliminarAsync(item.Tag.ToString());
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Error eliminando archivo: " + ex.Message);
                return;
            }

            if (!ok)
                return;

            Archivos.Remove(archivo);
        }
    }
    /// <summary>
    /// Only context-menu items bound to a TorrentDownload are shared, through the same Compartir
    /// path used by the add flow.
    /// </summary>
    private async void MI_Compartir_Click(object sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement fe &&
        fe.DataContext is TorrentDownload torrent)
        {
            await Compartir(torrent);
        }
    }
}
