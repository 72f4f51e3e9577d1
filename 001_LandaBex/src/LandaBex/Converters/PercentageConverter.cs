/*
 * Formats a double progress value as a whole-number percent string for bindings; 42.6 becomes
 * "43%", and any non-double value, null included, becomes "0%".
 */
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;

namespace LandaBex.Converters
{
    public class PercentageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value is double progress)
            {
                // Math.Round uses banker's rounding by default, so 42.5 gives "42%".
                return $"{Math.Round(progress)}%";
            }
            return "0%";
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            return 0; // No se usa el método de retorno, pero debe implementarse
        }
    }
}
