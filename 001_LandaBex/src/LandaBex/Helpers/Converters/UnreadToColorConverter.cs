/*
 * Maps an unread count to a text brush: orange when the count is above zero, white for zero or
 * below.
 */
using Microsoft.UI;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;

namespace LandaBex.Helpers.Converters
{
    public class UnreadToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Only a boxed int is accepted; null or another type throws here.
            int unread = (int)value;

            if (unread > 0)
                return new SolidColorBrush(Colors.Orange);

            return new SolidColorBrush(Colors.White);
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
            => throw new NotImplementedException();
    }
}
