/*
 * Handles three actions on the torrents panel: creating a category, adding a .torrent file with
 * its details, and the per-row action button. Adding copies the torrent into storage under a new
 * id, stores a cover image and a JSON record for that id, and may register a TorrentDownload in
 * both lists and with TorrentService. The action button finds the live entry in
 * TorrentService.Descargas by Id. Depending on that entry's engine state, it stops, restarts or
 * opens the download, then moves the item to a status category through AsignarCategoriaMaster.
 */
using LandaBex.Helpers;
using LandaBex.Models;
using LandaBex.Services;
using LandaBex.Views.Popups;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Markup;
using MonoTorrent.Client;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using Windows.Storage;
using Windows.Storage.Pickers;
using WinRT.Interop;

namespace LandaBex.Views.Panels;

public sealed partial class TorrentsPanel : Page, INotifyPropertyChanged
{
    private async void NuevoCategoriaUI(object sender, RoutedEventArgs e)
    {
        ContentDialog dlg = new ContentDialog
        {
            Title = "Nueva categoría",
            PrimaryButtonText = "Crear",
            CloseButtonText = "Cancelar",
            DefaultButton = ContentDialogButton.Primary,
            Content = new TextBox { PlaceholderText = "Nombre de la categoría" },
            XamlRoot = XamlRoot
        };
        // Only the primary button goes on; closing or cancelling discards the typed name.
        if (await dlg.ShowAsync() == ContentDialogResult.Primary)
        {
            string nombre = (dlg.Content as TextBox)?.Text ?? "";
            // A blank or whitespace-only name is dropped, so nothing is added or saved.
            if (!string.IsNullOrWhiteSpace(nombre))
            {
                TorrentCategory cat = new TorrentCategory
                {
                    Name = nombre
                };
                _categorias.Add(cat);
                // The whole category collection is written after each addition, not just the new
                // entry.
                TorrentCategoryStore.Guardar(_categorias);
            }
        }
    }

    private async void AgregarTorrent(object sender, RoutedEventArgs e)
    {
        FileOpenPicker picker = new FileOpenPicker();
        picker.FileTypeFilter.Add(".torrent");
        // In a desktop WinUI app the picker must be tied to the owning window handle before it is
        // shown, or showing it fails.
        nint hwnd = WindowNative.GetWindowHandle(App.MainAppWindow);
        InitializeWithWindow.Initialize(picker, hwnd);
        StorageFile archivo = await picker.PickSingleFileAsync();
        // A null file means the user cancelled the picker.
        if (archivo == null)
        {
            return;
        }
        string path = archivo.Path;
        AddTorrentDialog popup = new AddTorrentDialog(path, XamlRoot);
        ContentDialogResult result = await popup.ShowAsync();
        if (result != ContentDialogResult.Primary)
        {
            return;
        }
        // The "N" format gives 32 hex digits with no hyphens. This one id names the torrent copy,
        // the image, the JSON record and the download folder.
        string id = Guid.NewGuid().ToString("N");
        string destino = TorrentPaths.GetTorrentFile(id);
        File.Copy(path, destino, overwrite: true);
        string destinoImagen = "";
        if (!string.IsNullOrWhiteSpace(popup.ImagenPath) &&
            (IsUrl(popup.ImagenPath) || File.Exists(popup.ImagenPath)))
        {
            string tempImagen;
            // A URL is downloaded to a temporary file, while a local file is turned into a cover
            // by CrearPortada200x300DesdeArchivo. Any other value is skipped above, so the entry
            // is stored without a cover.
            if (IsUrl(popup.ImagenPath))
            {
                tempImagen = await Task.Run(() => DescargarImagenTemporal(popup.ImagenPath));
            }
            else
            {
                tempImagen = CrearPortada200x300DesdeArchivo(popup.ImagenPath);
            }
            // The temporary file's extension sets the stored image's extension, e.g. ".png" gives
            // GetTorrentImage(id, ".png").
            string extension = System.IO.Path.GetExtension(tempImagen);
            destinoImagen = TorrentPaths.GetTorrentImage(id, extension);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(destinoImagen));
            File.Copy(tempImagen, destinoImagen, overwrite: true);
        }
        string json = TorrentPaths.GetTorrentJson(id);
        string tipoSeleccionado = popup.TipoSeleccionado;
        string archivoPadreId = popup.ArchivoPadreId;
        bool noDescargar = popup.NoDescargar;
        // The record keeps only file names for Image and TorrentFile, not full paths. Image is empty
        // when no cover was given, and the "Sin categoría" choice is saved as an empty Category.
        var datos = new
        {
            Id = id,
            Title = popup.Titulo,
            Image = string.IsNullOrWhiteSpace(destinoImagen) ? "" : System.IO.Path.GetFileName(destinoImagen),
            TorrentFile = System.IO.Path.GetFileName(destino),
            Category = (popup.CategoriaSeleccionada == "Sin categoría") ? "" : popup.CategoriaSeleccionada,
            Tipo = popup.TipoSeleccionado,
            ArchivoPadreId = popup.ArchivoPadreId,
            NoDescargar = popup.NoDescargar,
            Compartir = popup.Compartir
        };
        File.WriteAllText(json, JsonSerializer.Serialize(datos, new JsonSerializerOptions
        {
            WriteIndented = true
        }));
        // With NoDescargar set, the torrent exists only as files on disk and is neither listed nor
        // registered with the service.
        if (!popup.NoDescargar)
        {
            // The returned folder path is discarded; only the call itself runs.
            string _ = TorrentPaths.GetTorrentDownloadFolder(id);
            TorrentDownload nuevo = new TorrentDownload
            {
                Id = id.ToString(),
                Title = popup.Titulo,
                ImageUrl = destinoImagen,
                TorrentFilePath = destino,
                Seeds = 0,
                Peers = 0,
                Progress = 0.0,
                TimeRemaining = "--:--:--",
                Category = ((popup.CategoriaSeleccionada == "Sin categoría") ? "" : popup.CategoriaSeleccionada)
            };
            // The same instance goes into both the shown list and the master list.
            _torrents.Add(nuevo);
            _torrentsMaster.Add(nuevo);
            TorrentService.RegistrarTorrent(nuevo);
        }
        if (popup.Compartir)
        {
            // Sharing uses a separate object that carries Tipo and ArchivoPadreId but no
            // TorrentFilePath.
            var td = new TorrentDownload
            {
                Id = id.ToString(),
                Title = popup.Titulo,
                ImageUrl = destinoImagen,
                Category = ((popup.CategoriaSeleccionada == "Sin categoría") ? "" : popup.CategoriaSeleccionada),
                ArchivoPadreId = archivoPadreId,
                Tipo = tipoSeleccionado
            };
            await Compartir(td);
        }
    }

    private async void Button_Click_2(object sender, RoutedEventArgs e)
    {
        // The clicked button's DataContext is the row's TorrentDownload; anything else ends the
        // handler.
        if (!((sender as FrameworkElement)?.DataContext is TorrentDownload item))
        {
            return;
        }
        // The row item may be a different instance from the service's, so the live entry is found
        // by Id. The result is null when the torrent was never registered.
        TorrentDownload td = TorrentService.Descargas.FirstOrDefault((TorrentDownload x) => x.Id == item.Id);
        TorrentDownload td2;
        string folder;
        // td?.State is null when td is null, which selects the last case.
        switch (td?.State)
        {
        case TorrentState.Downloading:
            // This check keeps StopAsync from being called on a manager that is already stopping
            // or stopped.
            if (td?.Manager != null && td.Manager.State != TorrentState.Stopping && td.Manager.State != TorrentState.Stopped)
            {
                await td.Manager.StopAsync();
            }
            await AsignarCategoriaMaster(td, "Parados");
            break;
        case TorrentState.Stopped:
            if (td != null)
            {
                // Here the download starts before the category changes, whereas the paused and
                // transitional cases change the category first.
                await TorrentService.IniciarDescargaAsync(td);
                await AsignarCategoriaMaster(td, "Descargando");
            }
            break;
        case TorrentState.Paused:
            if (td != null)
            {
                await AsignarCategoriaMaster(td, "Descargando");
                await TorrentService.IniciarDescargaAsync(td);
            }
            break;
        case TorrentState.Seeding:
            if (td != null)
            {
                await AsignarCategoriaMaster(td, "Completado");
                folder = TorrentPaths.GetTorrentDownloadFolder(item.Id);
                // UseShellExecute is required to open a folder, because starting a directory
                // directly as a program fails.
                Process.Start(new ProcessStartInfo
                {
                    FileName = folder,
                    UseShellExecute = true
                });
            }
            break;
        // A torrent in a transitional state is treated as one to resume and is started again.
        case TorrentState.Starting:
        case TorrentState.Hashing:
        case TorrentState.HashingPaused:
        case TorrentState.Stopping:
        case TorrentState.Metadata:
        case TorrentState.FetchingHashes:
            if (td != null)
            {
                await AsignarCategoriaMaster(td, "Descargando");
                await TorrentService.IniciarDescargaAsync(td);
            }
            break;
        case TorrentState.Error:
            if (td != null)
            {
                await AsignarCategoriaMaster(td, "Descargando");
                await TorrentService.IniciarDescargaAsync(td);
            }
            break;
        // For an unregistered row, a fresh stopped entry is built from the row's data. It is
        // registered before IniciarDescargaAsync so the service knows it, and only then moved to
        // "Descargando".
        case null:
            td2 = new TorrentDownload
            {
                Id = item.Id,
                Title = item.Title,
                ImageUrl = item.ImageUrl,
                TorrentFilePath = item.TorrentFilePath,
                Progress = 0.0,
                TimeRemaining = "--:--:--",
                Seeds = 0,
                Peers = 0,
                State = TorrentState.Stopped,
                Category = item.Category
            };
            TorrentService.RegistrarTorrent(td2);
            await TorrentService.IniciarDescargaAsync(td2);
            await AsignarCategoriaMaster(td2, "Descargando");
            break;
        }
    }
}
