/*
 * Turns true into Visible and false into Collapsed for XAML bindings, and reverses it. It ignores
 * targetType, parameter and language, and the casts throw if the value has another type.
 */
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;

namespace LandaBex.Converters;

public class BoolToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        return (bool)value ? Visibility.Visible : Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        return ((Visibility)value) == Visibility.Visible;
    }
}
