/*
 * Maps an unread count to a row background: any count above zero gives a translucent red brush
 * with alpha 60, while zero or a negative count gives a transparent one.
 */
using Microsoft.UI;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;

namespace LandaBex.Helpers.Converters
{
    public class UnreadToBackgroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // The value must be a boxed int; null or any other type makes this cast throw.
            int unread = (int)value;

            if (unread > 0)
                return new SolidColorBrush(Windows.UI.Color.FromArgb(60, 255, 0, 0)); // Rojo sutil

            return new SolidColorBrush(Colors.Transparent);
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
            => throw new NotImplementedException();
    }
}
