/*
 * Maps a server's running flag to a status colour for XAML bindings: a boxed true gives a lime
 * green brush, and false, null or any non-bool value gives red. Only one-way binding works,
 * because ConvertBack throws.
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
            if (value is bool activo && activo)
                return new SolidColorBrush(Colors.LimeGreen);
            else
                return new SolidColorBrush(Colors.Red);
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
            => throw new NotSupportedException();
    }
}
