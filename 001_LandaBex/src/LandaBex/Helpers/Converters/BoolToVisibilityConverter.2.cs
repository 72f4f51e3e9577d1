/*
 * Converts between bool and XAML Visibility so bindings can show or hide elements.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;

namespace LandaBex.Helpers.Converters;

    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Null or non-bool input yields Collapsed, so only a boxed true shows the element.
            return value is bool b && b ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // Any value that is not a Visibility, including null, maps back to false.
            return value is Visibility v && v == Visibility.Visible;
        }
    }
