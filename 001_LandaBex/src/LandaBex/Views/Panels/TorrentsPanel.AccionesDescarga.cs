/*
 * Handles the download panel's buttons: a per-row action that starts, pauses, resumes or opens a
 * torrent, an archive-download button, and a button that adds categories. Each row's action looks
 * up the live download in TorrentService by Id, branches on its MonoTorrent state, and then moves
 * the item into the category named for the new state. Archive downloads pass through a rights
 * warning unless the result is flagged as a safe candidate. New categories go into the page's
 * shared _categorias list, and that list is saved right away.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using LandaBex.Helpers;
using LandaBex.Models;
using LandaBex.Models.ExternalCatalog;
using LandaBex.Services;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace LandaBex.Views.Panels
{
    public sealed partial class TorrentsPanel : Page, INotifyPropertyChanged
    {
        private async void BTN_Accion_Click(object sender, RoutedEventArgs e)
        {
            // Only a button whose DataContext is a TorrentDownload does anything; any other sender
            // is ignored.
            if (sender is not FrameworkElement fe || fe.DataContext is not TorrentDownload uiItem)
                return;

            // Siempre resuelvo la instancia viva desde TorrentService.
            // Así el botón nunca depende de una referencia antigua guardada en XAML.
            var descargaActiva = TorrentService.Descargas.FirstOrDefault(x => x.Id == uiItem.Id);

            // The -1 cast only supplies a value when nothing is found. That case returns in the
            // block below before the switch is reached, so it never hits the default branch.
            MonoTorrent.Client.TorrentState estadoActivo =
                descargaActiva?.State ?? (MonoTorrent.Client.TorrentState)(-1);

            // Si todavía no existe en el servicio, crear una entrada limpia basada en el item.
            if (descargaActiva == null)
            {
                // Builds a fresh entry from the row's identity fields only, with progress reset
                // and state Stopped, so no stale counters from the UI copy are carried over.
                var nueva = new TorrentDownload
                {
                    Id = uiItem.Id,
                    Title = uiItem.Title,
                    ImageUrl = uiItem.ImageUrl,
                    TorrentFilePath = uiItem.TorrentFilePath,
                    MagnetUri = uiItem.MagnetUri,
                    Progress = 0,
                    TimeRemaining = "--:--:--",
                    Seeds = 0,
                    Peers = 0,
                    State = MonoTorrent.Client.TorrentState.Stopped,
                    Category = uiItem.Category
                };

                // Registering before starting puts the entry in TorrentService.Descargas, so the
                // next click finds it by Id and goes through the switch instead of creating a
                // second entry.
                TorrentService.RegistrarTorrent(nueva);
                await TorrentService.IniciarDescargaAsync(nueva);
                await AsignarCategoriaMaster(nueva, "Descargando");
                return;
            }

            // Each click moves the item along its state. Stopped, Paused and Error start or resume
            // it under "Descargando". Downloading and the transitional states stop it under
            // "Parados". Seeding files it under "Completado" and opens its folder.
            switch (estadoActivo)
            {
                case MonoTorrent.Client.TorrentState.Stopped:
                    await TorrentService.IniciarDescargaAsync(descargaActiva);
                    await AsignarCategoriaMaster(descargaActiva, "Descargando");
                    break;

                case MonoTorrent.Client.TorrentState.Paused:
                    await AsignarCategoriaMaster(descargaActiva, "Descargando");
                    await TorrentService.IniciarDescargaAsync(descargaActiva);
                    break;

                case MonoTorrent.Client.TorrentState.Downloading:
                    // StopAsync is called only when a manager exists and is not already stopping
                    // or stopped, so a repeated click does not issue a second stop. The category
                    // still changes to "Parados" either way.
                    if (descargaActiva?.Manager != null
                        && descargaActiva.Manager.State != MonoTorrent.Client.TorrentState.Stopping
                        && descargaActiva.Manager.State != MonoTorrent.Client.TorrentState.Stopped)
                    {
                        await descargaActiva.Manager.StopAsync();
                    }

                    await AsignarCategoriaMaster(descargaActiva, "Parados");
                    break;

                case MonoTorrent.Client.TorrentState.Seeding:
                    await AsignarCategoriaMaster(descargaActiva, "Completado");
                    // The folder path is derived from the row's Id, not from anything stored on
                    // the manager.
                    string completedPath = TorrentPaths.GetTorrentDownloadFolder(uiItem.Id);
                    // With UseShellExecute set, the shell opens the folder path in the default
                    // file browser instead of trying to run it.
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = completedPath,
                        UseShellExecute = true
                    });
                    break;

                case MonoTorrent.Client.TorrentState.Error:
                    await AsignarCategoriaMaster(descargaActiva, "Descargando");
                    await TorrentService.IniciarDescargaAsync(descargaActiva);
                    break;

                // States that are still preparing or winding down are treated like an active
                // download: a click stops them and files them under "Parados".
                case MonoTorrent.Client.TorrentState.Starting:
                case MonoTorrent.Client.TorrentState.Hashing:
                case MonoTorrent.Client.TorrentState.HashingPaused:
                case MonoTorrent.Client.TorrentState.Stopping:
                case MonoTorrent.Client.TorrentState.Metadata:
                case MonoTorrent.Client.TorrentState.FetchingHashes:
                    if (descargaActiva?.Manager != null
                        && descargaActiva.Manager.State != MonoTorrent.Client.TorrentState.Stopping
                        && descargaActiva.Manager.State != MonoTorrent.Client.TorrentState.Stopped)
                    {
                        await descargaActiva.Manager.StopAsync();
                    }

                    await AsignarCategoriaMaster(descargaActiva, "Parados");
                    break;

                default:
                    break;
            }
        }

        private async void BTN_ArchiveDownload_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag carries the search result; a missing or wrong-typed Tag ends the
            // handler.
            var result = (sender as FrameworkElement)?.Tag as ExternalGameSearchResultDto;
            if (result == null)
                return;

            // Results flagged as safe candidates skip the warning and download directly.
            if (!result.IsSafeCandidate)
            {
                var confirmDialog = new ContentDialog
                {
                    Title = "Revisar derechos antes de descargar",
                    Content = "Archive.org agrega materiales de distintas procedencias. Este item no tiene señales suficientes para marcarlo como candidato seguro. Revisa su página pública antes de descargar el .torrent.",
                    PrimaryButtonText = "Abrir página",
                    SecondaryButtonText = "Descargar .torrent",
                    CloseButtonText = "Cancelar",
                    XamlRoot = this.XamlRoot
                };

                var confirmResult = await confirmDialog.ShowAsync();
                // "Abrir página" only opens the public page and never downloads. Only the
                // secondary button continues past the dialog; Cancel or dismissing it returns.
                if (confirmResult == ContentDialogResult.Primary)
                {
                    AbrirUrl(result.ExternalUrl);
                    return;
                }

                if (confirmResult != ContentDialogResult.Secondary)
                    return;
            }

            await DescargarArchiveOrgTorrentAsync(result);
        }

        private async void BTN_AñadirCategoria_Click(object sender, RoutedEventArgs e)
        {
            var inputBox = new TextBox { PlaceholderText = "Nombre de la categoría" };
            var dialog = new ContentDialog
            {
                Title = "Nueva categoría",
                Content = inputBox,
                PrimaryButtonText = "Crear",
                CloseButtonText = "Cancelar",
                DefaultButton = ContentDialogButton.Primary,
                XamlRoot = this.XamlRoot
            };

            var result = await dialog.ShowAsync();
            if (result == ContentDialogResult.Primary)
            {
                string nuevoNombre = inputBox.Text;
                // Empty or whitespace-only input creates nothing. Any other text is stored exactly
                // as typed, surrounding spaces included.
                if (!string.IsNullOrWhiteSpace(nuevoNombre))
                {
                    var nuevaCat = new TorrentCategory { Name = nuevoNombre };
                    _categorias.Add(nuevaCat);
                    // The whole list is saved after every addition, so the new category persists
                    // even if the panel closes immediately.
                    TorrentCategoryStore.Guardar(_categorias);
                }
            }
        }
    }
}
