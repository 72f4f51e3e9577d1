/*
 * Loads the variants view for one item. The panel is shown first, then the item's variants are
 * fetched. Preview images are downloaded for the original and for each variant, one at a time.
 * Only then is the list view bound to the original followed by its variants. Any failure stops the
 * whole load and is only logged; a failed preview image only leaves that row without its image.
 */
using LandaBex.Helpers;
using LandaBex.Models;
using Microsoft.UI;
using Microsoft.UI.Input;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml.Navigation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text.Json;
using System.Threading.Tasks;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;

namespace LandaBex.Views.Panels
{
    public sealed partial class TorrentsPanel : Page, INotifyPropertyChanged
    {
        private async Task putVariantesLoads(CommunityDownloadItem item)
        {
            // Shown before any await, so the panel is visible while loading and stays visible even
            // if loading fails.
            MostrarPanelVariantes();
            LV_Variantes.ItemsSource = null;

            try
            {
                var items = await _archivosApi.ListarVariantesAsync(item.Id);

                var _items = items;
                var list = new List<CommunityDownloadItem>();

                // Imagen para el item original
                try
                {
                    var imgData = await _archivosApi.DescargarImagenAsync(item.Id.ToString());
                    // Null or empty data leaves the item's existing image untouched instead of failing
                    // to decode.
                    if (imgData != null && imgData.Length > 0)
                    {
                        using (var stream = new MemoryStream(imgData))
                        {
                            var bitmapImage = new BitmapImage();
                            // Awaiting inside the using block keeps the memory stream open until the
                            // bitmap has read it.
                            await bitmapImage.SetSourceAsync(stream.AsRandomAccessStream());
                            item.Imagen = bitmapImage;
                        }
                    }
                }
                catch (Exception exImg)
                {
                    Debug.WriteLine($"Error imagen variantes: {exImg.Message}");
                }
                // The original is added first so it always heads the list, with or without
                // variants.
                list.Add(item);

                if (_items is not null) // Imagen para las variantes listar
                {
                    foreach (var itemVariante in _items)
                    {
                        // Each download is awaited in turn, so three variants mean four sequential
                        // image requests in total, counting the original's.
                        try
                        {
                            var variante_imgData = await _archivosApi.DescargarImagenAsync(itemVariante.Id.ToString());
                            if (variante_imgData != null && variante_imgData.Length > 0)
                            {
                                using (var stream = new MemoryStream(variante_imgData))
                                {
                                    var bitmapImage = new BitmapImage();
                                    await bitmapImage.SetSourceAsync(stream.AsRandomAccessStream());
                                    itemVariante.Imagen = bitmapImage;
                                }
                            }
                        }
                        catch (Exception exImg)
                        {
                            Debug.WriteLine($"Error imagen variantes: {exImg.Message}");
                        }
                    }
                    list.AddRange(_items);
                }
                // Bound only after every image has been attempted.
                LV_Variantes.ItemsSource = list;
            }
            catch (Exception ex)
            {
                // Any exception outside the image loads skips the binding, so the list keeps
                // its previous contents.
                Debug.WriteLine($"Error variantes: {ex.Message}");
            }
        }
    }
}
