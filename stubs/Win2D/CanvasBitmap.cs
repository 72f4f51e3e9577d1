// Stand-in for the Win2D package (Microsoft.Graphics.Canvas.CanvasBitmap), which no registry here serves.
// Written from the app's callers: await CanvasBitmap.LoadAsync(canvas, stream | path), SizeInPixels, Dispose.
// The bitmap is decoded with Windows.Graphics.Imaging into premultiplied BGRA bytes in memory.
using System;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Microsoft.Graphics.Canvas.UI.Xaml;
using Windows.Graphics.Imaging;
using Windows.Storage.Streams;

namespace Microsoft.Graphics.Canvas
{
    public sealed class CanvasBitmap : IDisposable
    {
        private byte[] _pixels;

        private CanvasBitmap(byte[] pixels, uint width, uint height)
        {
            _pixels = pixels;
            SizeInPixels = new BitmapSize { Width = width, Height = height };
        }

        /// <summary>Width and height of the decoded image in pixels.</summary>
        public BitmapSize SizeInPixels { get; }

        /// <summary>Premultiplied BGRA bytes, row after row.</summary>
        internal byte[] Pixels => _pixels ?? throw new ObjectDisposedException(nameof(CanvasBitmap));

        /// <summary>Decodes an image (PNG, JPEG, BMP, ...) from the stream's current position.</summary>
        public static async Task<CanvasBitmap> LoadAsync(CanvasControl resourceCreator, IRandomAccessStream stream)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));

            BitmapDecoder decoder = await BitmapDecoder.CreateAsync(stream);
            PixelDataProvider data = await decoder.GetPixelDataAsync(
                BitmapPixelFormat.Bgra8,
                BitmapAlphaMode.Premultiplied,
                new BitmapTransform(),
                ExifOrientationMode.RespectExifOrientation,
                ColorManagementMode.DoNotColorManage);
            return new CanvasBitmap(data.DetachPixelData(), decoder.OrientedPixelWidth, decoder.OrientedPixelHeight);
        }

        /// <summary>Decodes an image file. The file is read fully first, so it is not held open afterwards.</summary>
        public static async Task<CanvasBitmap> LoadAsync(CanvasControl resourceCreator, string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                throw new ArgumentException("The file name is empty.", nameof(fileName));

            byte[] bytes = await File.ReadAllBytesAsync(fileName);
            using var stream = new InMemoryRandomAccessStream();
            await stream.WriteAsync(bytes.AsBuffer());
            stream.Seek(0);
            return await LoadAsync(resourceCreator, stream);
        }

        public void Dispose()
        {
            _pixels = null;
        }
    }
}
