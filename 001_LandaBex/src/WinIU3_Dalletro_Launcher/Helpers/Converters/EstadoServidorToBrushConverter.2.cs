/*
 * Maps a server status flag to a brush for XAML binding: true gives lime green, while false, null
 * or any non-bool value gives red; converting back is unsupported.
 */
using Microsoft.UI;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;
using System;

namespace WinIU3_Dalletro_Launcher.Helpers.Converters
{
    public class EstadoServidorToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            return value is bool online && online
                ? new SolidColorBrush(Colors.LimeGreen)
                : new SolidColorBrush(Colors.Red);
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
            => throw new NotSupportedException();
    }
}
