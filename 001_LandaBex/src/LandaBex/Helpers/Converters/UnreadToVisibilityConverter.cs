/*
 * Shows an unread badge only when the bound value is an int above zero. Null, non-int values, zero
 * and negatives all collapse it, so Convert never throws on unexpected input.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;

namespace LandaBex.Helpers.Converters
{
    public class UnreadToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value is int unread && unread > 0)
                return Visibility.Visible;

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
            => throw new NotImplementedException();
    }
}
