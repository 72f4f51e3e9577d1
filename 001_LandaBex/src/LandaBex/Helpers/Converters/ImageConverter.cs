/*
 * Decodes a Base64 string into a XAML BitmapImage. It returns null for null or empty input, and
 * also for any failure, whether the Base64 is invalid or the bytes cannot be decoded as an image.
 * Callers check for null instead of catching exceptions.
 */
using Microsoft.UI.Xaml.Media.Imaging;
using System;
using System.IO;
using System.Threading.Tasks;

namespace LandaBex.Helpers.Converters
{
    public static class ImageConverter
    {
        public static async Task<BitmapImage?> ConvertirBase64AImagenAsync(string base64)
        {
            if (string.IsNullOrEmpty(base64))
                return null;

            try
            {
                byte[] imageBytes = Convert.FromBase64String(base64);
                // SetSourceAsync is awaited inside the using scope, so the bitmap reads the stream
                // before it is disposed.
                using var ms = new MemoryStream(imageBytes);

                BitmapImage bitmap = new();
                await bitmap.SetSourceAsync(ms.AsRandomAccessStream());

                return bitmap;
            }
            catch
            {
                return null;
            }
        }
    }
}
