// Stand-in for the Win2D package (Microsoft.Graphics.Canvas.CanvasDrawingSession), which no registry here serves.
// Written from the app's callers: ds.DrawImage(bitmap, destRect, sourceRect[, opacity, interpolation]).
// Draws in software into the premultiplied BGRA buffer of a CanvasControl; coordinates are in DIPs.
using System;
using Windows.Foundation;

namespace Microsoft.Graphics.Canvas
{
    /// <summary>
    /// Unlike Win2D's CanvasDrawingSession, this class is not IDisposable, so a Draw handler has no
    /// session to close when it ends.
    /// </summary>
    public sealed class CanvasDrawingSession
    {
        private readonly byte[] _target;
        private readonly int _width;
        private readonly int _height;
        private readonly double _scale;

        internal CanvasDrawingSession(byte[] target, int width, int height, double scale)
        {
            _target = target;
            _width = width;
            _height = height;
            _scale = scale;
        }

        /// <summary>Draws the source rectangle of the bitmap scaled into the destination rectangle.</summary>
        public void DrawImage(CanvasBitmap image, Rect destinationRectangle, Rect sourceRectangle)
        {
            DrawImage(image, destinationRectangle, sourceRectangle, 1f, CanvasImageInterpolation.Linear);
        }

        /// <summary>Draws the source rectangle of the bitmap scaled into the destination rectangle, blended
        /// over what is there with the given opacity (0..1).</summary>
        public void DrawImage(CanvasBitmap image, Rect destinationRectangle, Rect sourceRectangle, float opacity, CanvasImageInterpolation interpolation)
        {
            if (image == null)
                throw new ArgumentNullException(nameof(image));

            byte[] src = image.Pixels;
            int sw = (int)image.SizeInPixels.Width;
            int sh = (int)image.SizeInPixels.Height;
            float alpha = Math.Clamp(opacity, 0f, 1f);

            // The source rectangle, clipped to the bitmap.
            double sx0 = Math.Max(0, sourceRectangle.X), sy0 = Math.Max(0, sourceRectangle.Y);
            double sx1 = Math.Min(sw, sourceRectangle.X + sourceRectangle.Width);
            double sy1 = Math.Min(sh, sourceRectangle.Y + sourceRectangle.Height);
            if (alpha <= 0f || sx1 <= sx0 || sy1 <= sy0 || destinationRectangle.Width <= 0 || destinationRectangle.Height <= 0)
                return;

            // The destination rectangle in target pixels.
            double dx = destinationRectangle.X * _scale, dy = destinationRectangle.Y * _scale;
            double dw = destinationRectangle.Width * _scale, dh = destinationRectangle.Height * _scale;
            int x0 = Math.Max(0, (int)Math.Floor(dx)), y0 = Math.Max(0, (int)Math.Floor(dy));
            int x1 = Math.Min(_width, (int)Math.Ceiling(dx + dw)), y1 = Math.Min(_height, (int)Math.Ceiling(dy + dh));

            for (int y = y0; y < y1; y++)
            {
                double cy = y + 0.5;
                if (cy < dy || cy >= dy + dh)
                    continue;
                double v = sourceRectangle.Y + (cy - dy) / dh * sourceRectangle.Height;

                for (int x = x0; x < x1; x++)
                {
                    double cx = x + 0.5;
                    if (cx < dx || cx >= dx + dw)
                        continue;
                    double u = sourceRectangle.X + (cx - dx) / dw * sourceRectangle.Width;

                    float b, g, r, a;
                    // Any mode other than NearestNeighbor is sampled bilinearly here, while Win2D
                    // renders modes such as Cubic and HighQualityCubic in their own ways.
                    if (interpolation == CanvasImageInterpolation.NearestNeighbor)
                    {
                        int px = Math.Clamp((int)Math.Floor(u), (int)sx0, (int)Math.Ceiling(sx1) - 1);
                        int py = Math.Clamp((int)Math.Floor(v), (int)sy0, (int)Math.Ceiling(sy1) - 1);
                        int i = (py * sw + px) * 4;
                        b = src[i]; g = src[i + 1]; r = src[i + 2]; a = src[i + 3];
                    }
                    else
                    {
                        SampleLinear(src, sw, u - 0.5, v - 0.5, (int)sx0, (int)sy0, (int)Math.Ceiling(sx1) - 1, (int)Math.Ceiling(sy1) - 1,
                            out b, out g, out r, out a);
                    }

                    Blend(x, y, b * alpha, g * alpha, r * alpha, a * alpha);
                }
            }
        }

        private static void SampleLinear(byte[] src, int stride, double u, double v, int minX, int minY, int maxX, int maxY,
            out float b, out float g, out float r, out float a)
        {
            int xa = (int)Math.Floor(u), ya = (int)Math.Floor(v);
            float fx = (float)(u - xa), fy = (float)(v - ya);
            int xl = Math.Clamp(xa, minX, maxX), xr = Math.Clamp(xa + 1, minX, maxX);
            int yt = Math.Clamp(ya, minY, maxY), yb = Math.Clamp(ya + 1, minY, maxY);
            int i00 = (yt * stride + xl) * 4, i10 = (yt * stride + xr) * 4;
            int i01 = (yb * stride + xl) * 4, i11 = (yb * stride + xr) * 4;

            float Mix(int c) =>
                (src[i00 + c] * (1 - fx) + src[i10 + c] * fx) * (1 - fy) +
                (src[i01 + c] * (1 - fx) + src[i11 + c] * fx) * fy;

            b = Mix(0); g = Mix(1); r = Mix(2); a = Mix(3);
        }

        // Source-over of a premultiplied colour onto the target pixel.
        private void Blend(int x, int y, float b, float g, float r, float a)
        {
            int i = (y * _width + x) * 4;
            float keep = 1f - a / 255f;
            _target[i] = (byte)Math.Clamp(b + _target[i] * keep + 0.5f, 0, 255);
            _target[i + 1] = (byte)Math.Clamp(g + _target[i + 1] * keep + 0.5f, 0, 255);
            _target[i + 2] = (byte)Math.Clamp(r + _target[i + 2] * keep + 0.5f, 0, 255);
            _target[i + 3] = (byte)Math.Clamp(a + _target[i + 3] * keep + 0.5f, 0, 255);
        }
    }
}
