/*
 * Turns an image file into the PNG bytes stored for a community icon. It decodes the file, scales
 * it to exactly 128x128 with Fant interpolation while respecting EXIF orientation, and re-encodes
 * it as PNG in memory. The aspect ratio is not kept, so a 256x128 picture is squeezed
 * horizontally.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Windows.Graphics.Imaging;
using Windows.Storage.Streams;

namespace LandaBex.Host
{
    // Icono de comunidad VoIP tal como se guarda en la base de datos: la imagen escalada a
    // 128x128 y codificada como PNG.
    public static class VoipCommunityIconHost
    {
        private const uint IconSize = 128;

        public static async Task<byte[]> ReadImageBytesForDbAsync(string path)
        {
            using var input = File.OpenRead(path).AsRandomAccessStream();
            var decoder = await BitmapDecoder.CreateAsync(input);

            var transform = new BitmapTransform
            {
                ScaledWidth = IconSize,
                ScaledHeight = IconSize,
                InterpolationMode = BitmapInterpolationMode.Fant
            };
            var pixels = await decoder.GetPixelDataAsync(
                BitmapPixelFormat.Bgra8,
                BitmapAlphaMode.Premultiplied,
                transform,
                ExifOrientationMode.RespectExifOrientation,
                ColorManagementMode.DoNotColorManage);

            using var output = new InMemoryRandomAccessStream();
            var encoder = await BitmapEncoder.CreateAsync(BitmapEncoder.PngEncoderId, output);
            // The format and alpha mode must match those requested from GetPixelDataAsync. The 96
            // DPI is only metadata written into the PNG.
            encoder.SetPixelData(BitmapPixelFormat.Bgra8, BitmapAlphaMode.Premultiplied, IconSize, IconSize, 96, 96, pixels.DetachPixelData());
            await encoder.FlushAsync();

            // After FlushAsync, output.Size is the full PNG length. The reader starts at position
            // 0 because the encoder left the stream at its end.
            var bytes = new byte[output.Size];
            using var reader = new DataReader(output.GetInputStreamAt(0));
            await reader.LoadAsync((uint)output.Size);
            reader.ReadBytes(bytes);
            return bytes;
        }
    }
}
