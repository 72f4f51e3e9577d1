/*
 * Fills the variants list for a chosen community item, putting the item first and its variants
 * after it, with each cover decoded from bytes returned by the file API. Tapping a catalogue cover
 * opens an information dialog, and a shared flag turns away further taps while one is open.
 * Failures in both are only written to debug output.
 */
using System.ComponentModel;
using CommunityToolkit.WinUI.UI.Controls;
using LandaBex.Models;
using LandaBex.Views.Popups;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media.Imaging;
using MonoTorrent;
using MonoTorrent.Client;
using System.IO;
using Windows.UI;
using System.Diagnostics;
using Microsoft.UI.Xaml.Media;

namespace LandaBex.Views.Panels;

public sealed partial class TorrentsPanel : Page, INotifyPropertyChanged
{
    private async Task MostrarVariantesAsync(CommunityDownloadItem item)
    {
        // The panel is shown before the first await, so it appears while the data is still
        // loading.
        MostrarPanelVariantes();
        LV_Variantes.ItemsSource = null;

        try
        {
            var variantes = await _archivosApi.ListarVariantesAsync(item.Id);

            List<CommunityDownloadItem> lista = [];

            byte[] bytesItem = await _archivosApi.DescargarImagenAsync(item.Id.ToString());
            // The pattern rejects both null and empty arrays, leaving the item's current image in
            // place; the item is still added to the list.
            if (bytesItem is { Length: > 0 })
            {
                try
                {
                    using var ms = new MemoryStream(bytesItem);
                    var bmp = new BitmapImage();
                    await bmp.SetSourceAsync(ms.AsRandomAccessStream());
                    item.Imagen = bmp;
                }
                catch (Exception exImg)
                {
                    System.Diagnostics.Debug.WriteLine($"Error imagen variantes: {exImg.Message}");
                }
            }

            lista.Add(item);

            if (variantes != null)
            {
                foreach (var v in variantes)
                {
                    byte[] bytes = await _archivosApi.DescargarImagenAsync(v.Id.ToString());

                    // A variant with no cover bytes keeps its existing image but is still listed,
                    // because AddRange below adds every variant.
                    if (bytes == null || bytes.Length == 0)
                        continue;

                    try
                    {
                        using var ms = new MemoryStream(bytes);
                        var bmp = new BitmapImage();
                        await bmp.SetSourceAsync(ms.AsRandomAccessStream());
                        v.Imagen = bmp;
                    }
                    catch (Exception exImg)
                    {
                        System.Diagnostics.Debug.WriteLine($"Error imagen variantes: {exImg.Message}");
                    }
                }

                lista.AddRange(variantes);
            }

            // If any call above throws, this assignment is skipped and the list stays empty.
            LV_Variantes.ItemsSource = lista;
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"Error variantes: {ex.Message}");
        }
    }

    private async void TopTorrentImage_Tapped(object sender, TappedRoutedEventArgs e)
    {
        if (sender is not Border image || image.Tag is not ServerTorrentItem item)
            return;

        // The tap is marked handled before the open-dialog check, so it does not bubble up even
        // when it is ignored.
        e.Handled = true;

        if (_torrentInfoDialogOpen)
            return;

        // The flag is set before the feedback await, so taps made during that delay are turned
        // away too.
        _torrentInfoDialogOpen = true;

        await DoClickFeedbackAsync(image);

        try
        {
            var dialog = new ArchivoInfo(item.DisplayName, CrearCandidatosBusquedaPortada(item).ToList())
            {
                XamlRoot = this.XamlRoot
            };

            await dialog.ShowAsync();
        }
        catch (Exception ex)
        {
            Debug.WriteLine($"Error abriendo info IGDB PirateBay: {ex.Message}");
        }
        finally
        {
            // Runs whether the dialog closes normally or throws, so later taps are accepted again.
            _torrentInfoDialogOpen = false;
        }
    }


}
