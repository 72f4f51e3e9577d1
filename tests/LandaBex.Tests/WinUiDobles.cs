// The app builds with implicit usings; the torrent model files rely on System from them.
global using System;

// Dobles de prueba: los tipos de WinUI que leen los modelos de torrents (el ensamblado de WinUI
// necesita Windows). Sólo guardan el color o la dirección que se les da.
namespace Windows.UI
{
    public struct Color
    {
        public byte A, R, G, B;
    }
}

namespace Microsoft.UI
{
    public static class ColorHelper
    {
        public static Windows.UI.Color FromArgb(byte a, byte r, byte g, byte b) => new Windows.UI.Color { A = a, R = r, G = g, B = b };
    }

    public static class Colors
    {
        public static Windows.UI.Color Gray => ColorHelper.FromArgb(255, 128, 128, 128);
        public static Windows.UI.Color Green => ColorHelper.FromArgb(255, 0, 128, 0);
        public static Windows.UI.Color Orange => ColorHelper.FromArgb(255, 255, 165, 0);
        public static Windows.UI.Color Red => ColorHelper.FromArgb(255, 255, 0, 0);
        public static Windows.UI.Color ForestGreen => ColorHelper.FromArgb(255, 34, 139, 34);
        public static Windows.UI.Color SteelBlue => ColorHelper.FromArgb(255, 70, 130, 180);
        public static Windows.UI.Color DarkOrange => ColorHelper.FromArgb(255, 255, 140, 0);
    }
}

namespace Microsoft.UI.Xaml.Media
{
    public class Brush { }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Windows.UI.Color color) { Color = color; }
        public Windows.UI.Color Color { get; }
    }
}

namespace Microsoft.UI.Xaml.Media.Imaging
{
    public class BitmapImage
    {
        public BitmapImage(System.Uri uri) { UriSource = uri; }
        public System.Uri UriSource { get; }
    }
}

namespace Microsoft.UI.Xaml.Data
{
    public interface IValueConverter
    {
        object Convert(object value, System.Type targetType, object parameter, string language);
        object ConvertBack(object value, System.Type targetType, object parameter, string language);
    }
}
