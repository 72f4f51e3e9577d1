/*
 * Turns a value into a XAML BitmapImage for bindings. The value can be an in-memory System.Drawing
 * image or a path to an existing file. In-memory images and .ico files are re-encoded as PNG into
 * a memory stream first. Other files are streamed straight from disk. Any other value or a blank
 * or missing path yields null. Any caught exception also yields null, and its message is written
 * to debug output.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media.Imaging;
using WinRT.Interop;


namespace LandaBex.Helpers.Converters
{
    public class ImageToBitmapImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            try
            {
                if (value is System.Drawing.Image drawingImage)
                {
                    using var ms = new MemoryStream();
                    drawingImage.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    // The stream must be rewound after Save, or SetSource would start reading at
                    // the end and get no image data.
                    ms.Position = 0;

                    var bitmap = new BitmapImage();
                    bitmap.SetSource(ms.AsRandomAccessStream());
                    return bitmap;
                }

                if (value is string path && !string.IsNullOrWhiteSpace(path) && File.Exists(path))
                {
                    // The extension is lowercased, so ".PNG" and ".Jpg" take the same branch as
                    // their lowercase forms.
                    string ext = Path.GetExtension(path).ToLowerInvariant();
                    var bitmap = new Microsoft.UI.Xaml.Media.Imaging.BitmapImage();

                    switch (ext)
                    {
                        case ".png":
                        case ".jpg":
                        case ".jpeg":
                            using (var stream = File.OpenRead(path))
                            {
                                bitmap.SetSource(stream.AsRandomAccessStream());
                            }
                            break;

                        case ".ico":
                            // The icon is loaded at a requested size of 32×32, converted to a
                            // Bitmap, and saved as PNG. The decoder therefore receives a PNG
                            // stream rather than the raw .ico file.
                            using (Icon icon = new Icon(path, 32, 32))
                            using (Bitmap bmp = icon.ToBitmap())
                            using (MemoryStream ms = new())
                            {
                                bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                                ms.Position = 0;
                                bitmap.SetSource(ms.AsRandomAccessStream());
                            }
                            break;

                        // Any other extension is passed to the decoder exactly like the PNG and
                        // JPEG case. A decode error thrown here lands in the catch and returns
                        // null.
                        default:
                            using (var stream = File.OpenRead(path))
                            {
                                bitmap.SetSource(stream.AsRandomAccessStream());
                            }
                            break;
                    }

                    return bitmap;
                }

                return null;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"⚠️ Error cargando imagen: {ex.Message}");
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language) =>
            throw new NotImplementedException();
    }
}
