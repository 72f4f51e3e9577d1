/*
 * Turns a hover flag into the background brush for a server info block. True gives the dark colour
 * at alpha 170; false, null or any non-bool gives the same colour at the more opaque alpha 217.
 */
using Microsoft.UI;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;
using System;
using Windows.UI;

namespace LandaBex.Helpers.Converters;

public sealed class ServerInfoBlockBrushConverter : IValueConverter
{
    public object Convert(
        object value,
        Type targetType,
        object parameter,
        string language)
    {
        var hover = value is bool b && b;

        return new SolidColorBrush(
            hover
                ? Color.FromArgb(170, 15, 17, 21)
                : Color.FromArgb(217, 15, 17, 21));
    }

    public object ConvertBack(
        object value,
        Type targetType,
        object parameter,
        string language)
        => throw new NotImplementedException();
}
