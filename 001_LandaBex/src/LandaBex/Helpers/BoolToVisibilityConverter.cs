/*
 * Converts bool to Visibility for XAML bindings, true to Visible and false to Collapsed, and
 * converts back.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;
using System;

namespace LandaBex.Helpers
{
    public class BoolToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// The direct unboxing means a null or non-bool value throws instead of falling back.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, string language)
            => (bool)value ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;

        /// <summary>
        /// Only Visible maps back to true; Collapsed gives false.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, string language)
            => (Microsoft.UI.Xaml.Visibility)value == Microsoft.UI.Xaml.Visibility.Visible;
    }
}
