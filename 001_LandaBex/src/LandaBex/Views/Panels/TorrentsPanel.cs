/*
 * Handles three actions on the downloads page: removing a download from the list, deleting a
 * download's files and resetting its saved progress, and a dialog for picking among a release's
 * variants to download or share. The click handlers read the TorrentDownload from the sender's
 * DataContext. Any failure is caught and shown through MostrarError, which, like MostrarOk, hosts
 * its ContentDialog on this page's XamlRoot. The variant picker ranks the options, awaits
 * AplicarEstadoTopPersistenteAsync on each, builds a selectable list, and acts on the chosen row
 * only after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using LandaBex.Helpers;
using LandaBex.Models;
using LandaBex.Services;
using Microsoft.UI;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using MonoTorrent.Client;
namespace LandaBex.Views.Panels;

public sealed partial class TorrentsPanel : global::Microsoft.UI.Xaml.Controls.Page, global::System.ComponentModel.INotifyPropertyChanged
{
    private async void MI_EliminarDeLista_Click(object sender, RoutedEventArgs e)
    {
        // Menu items share the row's DataContext; if the sender has no DataContext of this type,
        // the handler returns without showing any error.
        if ((sender as FrameworkElement)?.DataContext is not TorrentDownload torrent)
            return;

        try
        {
            // The service call runs first, so if it throws, the item stays in both collections and
            // the error is shown instead.
            await TorrentService.EliminarDescargaAsync(torrent);
            _torrents.Remove(torrent);
            _torrentsMaster.Remove(torrent);
        }
        catch (Exception ex)
        {
            await MostrarError("Error eliminando torrent: " + ex.Message);
        }
    }

    private async void MI_EliminarDescarga_Click(object sender, RoutedEventArgs e)
    {
        if ((sender as FrameworkElement)?.DataContext is not TorrentDownload torrent)
            return;

        try
        {
            // Stopping comes before the folder is deleted, so the engine is not working on files
            // as they are removed.
            if (torrent.Manager != null && torrent.Manager.State != TorrentState.Stopped)
                await torrent.Manager.StopAsync();

            string carpeta = TorrentPaths.GetTorrentDownloadFolder(torrent.Id);
            // The delete is recursive, and a folder that is already gone is skipped rather than
            // treated as an error.
            if (Directory.Exists(carpeta))
                Directory.Delete(carpeta, true);

            // These values put the item back into the blank display state of a download that never
            // started.
            torrent.Progress = 0;
            torrent.TimeRemaining = "--:--:--";
            torrent.State = TorrentState.Stopped;
            torrent.Seeds = 0;
            torrent.Peers = 0;

            try
            {
                // The JSON file is rebuilt with bare file names rather than full paths: for
                // example, an ImageUrl ending in "\img\a.png" is stored as "a.png". Progress is
                // written as 0.
                string jsonPath = TorrentPaths.GetTorrentJson(torrent.Id);
                var metadata = new TorrentMetadata
                {
                    Id = torrent.Id,
                    Title = torrent.Title,
                    Image = Path.GetFileName(torrent.ImageUrl),
                    TorrentFile = Path.GetFileName(torrent.TorrentFilePath),
                    Progress = 0
                };
                string json = JsonSerializer.Serialize(metadata, new JsonSerializerOptions { WriteIndented = true });
                File.WriteAllText(jsonPath, json);
            }
            catch
            {
            }

            // This save runs even if the JSON write failed, because the inner catch swallows that
            // failure.
            TorrentLocalStore.GuardarUno(torrent);
        }
        catch (Exception ex)
        {
            await MostrarError("Error al limpiar la descarga: " + ex.Message);
        }
    }

    private async Task MostrarError(string msg)
    {
        var dialog = new ContentDialog
        {
            Title = "Error",
            Content = msg,
            CloseButtonText = "Cerrar",
            XamlRoot = XamlRoot
        };
        await dialog.ShowAsync();
    }

    private async Task MostrarOk(string msg)
    {
        var dialog = new ContentDialog
        {
            Title = "Información",
            Content = msg,
            CloseButtonText = "OK",
            XamlRoot = XamlRoot
        };
        await dialog.ShowAsync();
    }

    private async Task MostrarOpcionesPirateBayAsync(ServerTorrentItem groupItem)
    {
        // A group with no variants is offered as its own single option.
        var variantes = groupItem.Variants.Count > 0
            ? groupItem.Variants
            : new List<ServerTorrentItem> { groupItem };

        // Options are sorted by score; seeders break ties, then leechers. For two options with the
        // same score and 50 versus 20 seeders, the 50-seeder option is listed first.
        var opciones = variantes
            .OrderByDescending(CalcularPuntuacionVariantePirateBay)
            .ThenByDescending(x => x.Seeders)
            .ThenByDescending(x => x.Leechers)
            .ToList();

        // These calls are awaited one at a time, and all finish before the flags below are read.
        foreach (var opcion in opciones)
            await AplicarEstadoTopPersistenteAsync(opcion);

        var lista = new ListView
        {
            SelectionMode = ListViewSelectionMode.Single,
            MaxHeight = 520,
            MinWidth = 680
        };

        foreach (var opcion in opciones)
        {
            // Tag keeps the item, so the selected row maps back to it. A row is disabled when
            // neither flag is set.
            lista.Items.Add(new ListViewItem
            {
                Tag = opcion,
                Content = CrearVistaOpcionPirateBay(opcion),
                IsEnabled = opcion.IsDownloadActionEnabled || opcion.IsNotProcessing
            });
        }

        // FindIndex returns -1 when no option allows download, so the fallback selects the first
        // row, even if that row is disabled.
        lista.SelectedIndex = opciones.FindIndex(x => x.IsDownloadActionEnabled);
        if (lista.SelectedIndex < 0 && lista.Items.Count > 0)
            lista.SelectedIndex = 0;

        var panel = new StackPanel { Spacing = 12 };
        panel.Children.Add(new TextBlock
        {
            Text = groupItem.DisplayName,
            Foreground = new SolidColorBrush(Colors.White),
            FontSize = 18,
            FontWeight = FontWeights.SemiBold,
            TextWrapping = TextWrapping.Wrap
        });
        panel.Children.Add(new TextBlock
        {
            Text = "Elige la variante que quieres usar.",
            Foreground = new SolidColorBrush(ColorHelper.FromArgb(255, 180, 180, 180)),
            FontSize = 13
        });
        panel.Children.Add(lista);

        var dialog = new ContentDialog
        {
            Title = "Opciones de descarga",
            Content = panel,
            PrimaryButtonText = "Descargar",
            SecondaryButtonText = "Compartir",
            CloseButtonText = "Cancelar",
            DefaultButton = ContentDialogButton.Primary,
            XamlRoot = XamlRoot
        };

        var resultado = await dialog.ShowAsync();

        // The selection is read after the dialog closes. With no selected row, every button does
        // nothing, and Cancel falls through both branches.
        if ((lista.SelectedItem as ListViewItem)?.Tag is not ServerTorrentItem seleccion)
            return;

        if (resultado == ContentDialogResult.Primary)
            await DescargarTopPirateBayAsync(seleccion);
        else if (resultado == ContentDialogResult.Secondary)
            await CompartirTopPirateBayAsync(seleccion);
    }
}
