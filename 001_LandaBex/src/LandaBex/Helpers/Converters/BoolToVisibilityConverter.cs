/*
 * Turns a bool into visibility: true is Visible, and false, null or a non-bool is Collapsed.
 * Converting back yields true only for Visible.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;

namespace LandaBex.Helpers.Converters;

public class BoolToVisibilityConverter : IValueConverter
{
    public object Convert(
        object value,
        Type targetType,
        object parameter,
        string language)
    {
        bool isGuest = value is bool b && b;

        return isGuest
            ? Visibility.Visible
            : Visibility.Collapsed;
    }

    public object ConvertBack(
        object value,
        Type targetType,
        object parameter,
        string language)
        => value is Visibility v && v == Visibility.Visible;
}
