/*
 * Builds the preview image for a server being created. A value that is not a CrearServidorDto
 * yields null, an absolute UrlImagenServidor becomes a remote BitmapImage, and every other case
 * ends at the bundled noimage asset.
 */
using LandaBex.Domain;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media.Imaging;

namespace LandaBex.Helpers.Converters
{
    public sealed class ServerImagePreviewConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value is not CrearServidorDto dto)
                return null;

            // 🟢 1. Si hay URL válida → imagen remota
            if (!string.IsNullOrWhiteSpace(dto.UrlImagenServidor) &&
                Uri.TryCreate(dto.UrlImagenServidor, UriKind.Absolute, out var uri))
            {
                // Relative or malformed strings such as "img/a.png" fail TryCreate with
                // UriKind.Absolute, skip this branch and end at the default asset.
                return new BitmapImage(uri);
            }


            // 🟡 2. Buscar imagen en Qwant si no hay URL
            if (!string.IsNullOrWhiteSpace(dto.NombreServidor))
            {
                try
                {
                    var task = ImageInternetHelper.GetImagesFromInternet(
                        dto.NombreServidor,
                        200,
                        300,
                        ImageSourceType.QwantImages);
                }
                catch
                {
                    
                }
            }

            // 🔵 4. Imagen por defecto si todo falla
            return new BitmapImage(new Uri("ms-appx:///Assets/noimage.png"));
        }

        /// <summary>
        /// The binding is one-way only: converting back always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, string language)
            => throw new NotImplementedException();
    }

}
