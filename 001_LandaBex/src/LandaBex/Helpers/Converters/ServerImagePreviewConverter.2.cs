/*
 * Produces a preview image for a server-creation item. An absolute URL in the item's image field
 * is loaded directly. Otherwise the bundled placeholder asset is returned. When the item has a
 * server name, an internet image search is started but never awaited, so its result never changes
 * what this call returns. Exceptions thrown while starting that search are swallowed. Values that
 * are not this item type yield null.
 */
using Microsoft.UI.Xaml.Media.Imaging;

namespace LandaBex.Helpers.Converters
{
    public sealed class ServerImagePreviewConverter : Microsoft.UI.Xaml.Data.IValueConverter
    {
        public object? Convert(object value, Type targetType, object parameter, string language)
        {
            if (value is not global::LandaBex.Domain.CrearServidorDto item)
                return null;

            // 0) Si ya hay URL directa, úsala
            if (!string.IsNullOrWhiteSpace(item.UrlImagenServidor) &&
                Uri.TryCreate(item.UrlImagenServidor, UriKind.Absolute, out var uri))
            {
                return new BitmapImage(uri);
            }

            // A relative or malformed URL fails TryCreate and falls through to this path instead
            // of throwing.
            if (!string.IsNullOrWhiteSpace(item.NombreServidor))
            {
                try
                {
                    // Disparar la búsqueda en background sin esperar el resultado
                    var _ = ImageInternetHelper.GetImagesFromInternet(
                          item.NombreServidor,
                          200,
                          300,
                          ImageSourceType.QwantImages);
                }
                catch
                {
                }
            }

            return new BitmapImage(new Uri("ms-appx:///Assets/noimage.png"));
        }

        public object? ConvertBack(object value, Type targetType, object parameter, string language)
            => throw new NotImplementedException();
    }
}
