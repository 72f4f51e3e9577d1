// Stand-in for the Win2D package (Microsoft.Graphics.Canvas.UI.Xaml.CanvasControl), which no registry here serves.
// Written from the app's callers: <canvas:CanvasControl ClearColor="Transparent" Draw="..."/>, Invalidate().
// Each redraw clears a pixel buffer of the control's size to ClearColor, raises Draw with a session that
// draws into it, and shows the result through a WriteableBitmap.
using System;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.Foundation;
using Windows.UI;

namespace Microsoft.Graphics.Canvas.UI.Xaml
{
    public sealed class CanvasControl : UserControl
    {
        public static readonly DependencyProperty ClearColorProperty = DependencyProperty.Register(
            nameof(ClearColor), typeof(Color), typeof(CanvasControl),
            new PropertyMetadata(Color.FromArgb(0, 0, 0, 0), (d, e) => ((CanvasControl)d).Invalidate()));

        private readonly Image _image = new Image { Stretch = Stretch.Fill };
        private WriteableBitmap _bitmap;

        public CanvasControl()
        {
            Content = _image;
            Loaded += (s, e) => Invalidate();
            SizeChanged += (s, e) => Invalidate();
        }

        /// <summary>Raised on every redraw; draw through args.DrawingSession.</summary>
        public event TypedEventHandler<CanvasControl, CanvasDrawEventArgs> Draw;

        /// <summary>Colour the surface is cleared to before each Draw.</summary>
        public Color ClearColor
        {
            get => (Color)GetValue(ClearColorProperty);
            set => SetValue(ClearColorProperty, value);
        }

        /// <summary>Redraws the control now (or once it is loaded and has a size).</summary>
        public void Invalidate()
        {
            if (!IsLoaded || ActualWidth <= 0 || ActualHeight <= 0)
                return;

            double scale = XamlRoot?.RasterizationScale ?? 1.0;
            int width = Math.Max(1, (int)Math.Ceiling(ActualWidth * scale));
            int height = Math.Max(1, (int)Math.Ceiling(ActualHeight * scale));

            var pixels = new byte[width * height * 4];
            Color clear = ClearColor;
            if (clear.A != 0)
            {
                // Premultiplied BGRA.
                byte b = (byte)(clear.B * clear.A / 255), g = (byte)(clear.G * clear.A / 255), r = (byte)(clear.R * clear.A / 255);
                for (int i = 0; i < pixels.Length; i += 4)
                {
                    pixels[i] = b; pixels[i + 1] = g; pixels[i + 2] = r; pixels[i + 3] = clear.A;
                }
            }

            Draw?.Invoke(this, new CanvasDrawEventArgs(new CanvasDrawingSession(pixels, width, height, scale)));

            if (_bitmap == null || _bitmap.PixelWidth != width || _bitmap.PixelHeight != height)
            {
                _bitmap = new WriteableBitmap(width, height);
                _image.Source = _bitmap;
            }
            using (Stream stream = _bitmap.PixelBuffer.AsStream())
            {
                stream.Write(pixels, 0, pixels.Length);
            }
            _bitmap.Invalidate();
        }

        // Takes the size it is given (the app sets Width and Height); the bitmap's own pixel size must not feed back.
        protected override Size MeasureOverride(Size availableSize)
        {
            base.MeasureOverride(availableSize);
            return new Size(
                double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width,
                double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height);
        }
    }
}
