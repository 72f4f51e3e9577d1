/*
 * Event handlers for a page that lists community downloads and local torrents. Thumbnails animate
 * in when they load, and each item's image is fetched from `_archivosApi` only once. Tapping a
 * thumbnail gives click feedback and then opens an `ArchivoInfo` popup. Flyout handlers take the
 * `TorrentDownload` from the sender's `DataContext` and share it, remove it, or reset it on disk
 * and in its saved metadata. Failures are shown through `MostrarError`, which uses the page's
 * `XamlRoot` like every other dialog here.
 */
using LandaBex;
using LandaBex.Models;
using LandaBex.Services;
using LandaBex.Views.Popups;
using Microsoft.UI.Composition;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Hosting;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using MonoTorrent.Client;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading.Tasks;
using Windows.System;
using WinIU3_Dalletro_Launcher.Services;

namespace LandaBex.Views.Panels
{
    public sealed partial class TorrentsPanel : Page, INotifyPropertyChanged
    {
        /// <summary>
        /// Runs the entrance animation every time the element loads, before any image work, so the
        /// fade runs even when the image is already cached or the download fails.
        /// </summary>
        private async void ImageLoaded(object sender, RoutedEventArgs e)                             // Carga la imagen
        {
            if (sender is not FrameworkElement element)
                return;

            var visual = ElementCompositionPreview.GetElementVisual(element);
            var compositor = visual.Compositor;
            // Each animation inserts only an end keyframe, so it runs from the value set just
            // before it: opacity 0→1, scale 0.8→1 and offset 20→0, each over 300 ms.
            visual.Opacity = 0;
            var opacityAnim = compositor.CreateScalarKeyFrameAnimation();
            opacityAnim.InsertKeyFrame(1f, 1f);
            opacityAnim.Duration = TimeSpan.FromMilliseconds(300);
            visual.StartAnimation("Opacity", opacityAnim);
            // Scaling pivots on the element's centre, so a 200×120 element scales around (100, 60)
            // rather than its top-left corner.
            visual.CenterPoint = new Vector3((float)element.ActualWidth / 2, (float)element.ActualHeight / 2, 0);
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

            // Only items without an `Imagen` are fetched, so later loads of the same item animate
            // but do not download again.
            if (element.DataContext is not CommunityDownloadItem item || item.Imagen != null) return;

            try
            {
                var bytes = await _archivosApi.DescargarImagenAsync(item.Id.ToString());
                // When the download returns nothing, `Imagen` stays null and the next load of this
                // element tries again.
                if (bytes == null || bytes.Length == 0) return;
                var ms = new MemoryStream(bytes);
                // The stream is disposed only after `SetSourceAsync` has finished reading it.
                try
                {
                    var bitmap = new BitmapImage();
                    await bitmap.SetSourceAsync(ms.AsRandomAccessStream());
                    item.Imagen = bitmap;
                }
                finally { ms.Dispose(); }
            }
            catch { }
        }


        private async void ImageTapped(object sender, TappedRoutedEventArgs e)
        {
            // The image's `Tag` must hold the `CommunityDownloadItem`, or the tap is ignored.
            if (sender is not Image image || image.Tag is not CommunityDownloadItem item)
                return;

            // `as Border` yields null when the image's parent is some other element type.
            var border = image.Parent as Border;
            await DoClickFeedbackAsync(border);

            try
            {
                var popup = new ArchivoInfo(item);
                popup.XamlRoot = this.XamlRoot;
                await popup.ShowAsync();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Error abriendo info torrent: " + ex.Message);
            }
        }

        private async void HomeEliminarButton_Click(object sender, RoutedEventArgs e)
        {
            // Non-administrators leave silently, with no message.
            if (!WinIU3_Dalletro_Launcher.Services.Info.Session.EsAdmin) return;

            var item = sender as Microsoft.UI.Xaml.Controls.MenuFlyoutItem;
            if (item == null) return;

            // The menu item's `Tag` carries the file id as text, and it is matched against each
            // entry's `Id.ToString()`.
            if (string.IsNullOrEmpty(item.Tag?.ToString())) return;

            var archivoSeleccionado = Archivos.FirstOrDefault(a => a.Id.ToString() == item.Tag.ToString());
            if (archivoSeleccionado == null) return;

            var dialog = new Microsoft.UI.Xaml.Controls.ContentDialog
            {
                Title = "Eliminar archivo",
                Content = $"¿Seguro que quieres eliminar \"{archivoSeleccionado.Titulo}\"?",
                PrimaryButtonText = "Eliminar",
                CloseButtonText = "Cancelar",
                XamlRoot = this.XamlRoot
            };

            // Only the primary button deletes; "Cancelar" or dismissing the dialog leaves
            // everything unchanged.
            var result = await dialog.ShowAsync();

            if (result == Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
            {
                // The entry is removed from `Archivos` only when the API reports success, so the
                // list still shows it if the delete fails.
                try
                {
                    if (await _archivosApi.EliminarAsync(item.Tag.ToString()))
                        Archivos.Remove(archivoSeleccionado);
                    else
                        await MostrarError("Error eliminando archivo.");
                }
                catch (Exception ex)
                {
                    await MostrarError("Error eliminando archivo: " + ex.Message);
                }
            }
        }

        private async void FlyoutCompartir_Click(object sender, RoutedEventArgs e)
        {
            var item = (sender as FrameworkElement)?.DataContext as TorrentDownload;
            if (item != null)
                await Compartir(item);
        }

        private async void FlyoutEliminar_Click(object sender, RoutedEventArgs e)
        {
            var item = (sender as FrameworkElement)?.DataContext as TorrentDownload;
            if (item == null)
                return;

            try
            {
                // The service delete runs first, and both `_torrents` and `_torrentsMaster` are
                // updated only when it succeeds, so the two collections stay in step.
                await TorrentService.EliminarDescargaAsync(item);
                _torrents.Remove(item);
                _torrentsMaster.Remove(item);
            }
            catch (Exception ex)
            {
                await MostrarError("Error eliminando torrent: " + ex.Message);
            }
        }

        // Limpia torrent si el archivo se elimina
        private async void FlyoutLimpiar_Click(object sender, RoutedEventArgs e)
        {
            var item = (sender as FrameworkElement)?.DataContext as TorrentDownload;
            if (item == null)
                return;

            try
            {
                // The manager is stopped before its folder is deleted; a torrent that is already
                // stopped or has no manager skips this step.
                if (item.Manager != null && item.Manager.State != TorrentState.Stopped)
                    await item.Manager.StopAsync();

                var path = LandaBex.Helpers.TorrentPaths.GetTorrentDownloadFolder(item.Id);
                if (Directory.Exists(path))
                {
                    // Deletes the download folder recursively, with all downloaded content.
                    Directory.Delete(path, true);
                }

                // Resets the progress fields so bound views show a fresh, stopped download with
                // the "--:--:--" placeholder.
                item.Progress = 0;
                item.TimeRemaining = "--:--:--";
                item.State = MonoTorrent.Client.TorrentState.Stopped;
                item.Seeds = 0;
                item.Peers = 0;

                // The JSON rewrite has its own try block, so a failure here is ignored and
                // `GuardarUno` still runs.
                try
                {
                    var jsonPath = LandaBex.Helpers.TorrentPaths.GetTorrentJson(item.Id);
                    // Only file names are stored, so an `ImageUrl` of "C:\data\cover.png" is saved
                    // as "cover.png".
                    var meta = new LandaBex.Models.TorrentMetadata
                    {
                        Id = item.Id,
                        Title = item.Title,
                        Image = Path.GetFileName(item.ImageUrl),
                        TorrentFile = Path.GetFileName(item.TorrentFilePath),
                        Progress = 0
                    };
                    var metaJson = System.Text.Json.JsonSerializer.Serialize(meta,
                        new System.Text.Json.JsonSerializerOptions { WriteIndented = true });
                    File.WriteAllText(jsonPath, metaJson);
                }
                catch { }

                LandaBex.Services.TorrentLocalStore.GuardarUno(item);
            }
            catch (Exception ex)
            {
                await MostrarError("Error al limpiar la descarga: " + ex.Message);
            }
        }

        /// <summary>
        /// Shows one modal error dialog, with a "Cerrar" button, on the page's `XamlRoot`; callers
        /// wait until it is closed.
        /// </summary>
        private async Task MostrarError(string msg)
        {
            var dlg = new ContentDialog
            {
                Title = "Error",
                Content = msg,
                CloseButtonText = "Cerrar",
                XamlRoot = this.XamlRoot
            };
            await dlg.ShowAsync();
        }

        /// <summary>
        /// Same dialog pattern as `MostrarError`, but titled "Información" with an "OK" button.
        /// </summary>
        private async Task MostrarMensaje(string msg)
        {
            var dlg = new ContentDialog
            {
                Title = "Información",
                Content = msg,
                CloseButtonText = "OK",
                XamlRoot = this.XamlRoot
            };
            await dlg.ShowAsync();
        }
    }
}
