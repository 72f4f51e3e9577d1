/*
 * Binding converter that turns a file extension into a display brush. Matching is exact and
 * case-sensitive. Uppercase extensions, extensions without the leading dot and non-string values
 * all get the light-gray default. Each call builds a new brush. Converting back throws, so only
 * one-way bindings can use this converter.
 */
using Microsoft.UI;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;
using System;

namespace LandaBex.Helpers.Converters
{
    public class ExtensionColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            return value switch
            {
                ".cfg" => new SolidColorBrush(Colors.DeepSkyBlue),
                ".ini" => new SolidColorBrush(Colors.MediumSeaGreen),
                ".json" => new SolidColorBrush(Colors.MediumPurple),
                ".xml" => new SolidColorBrush(Colors.Goldenrod),
                ".txt" => new SolidColorBrush(Colors.AliceBlue),
                ".log" => new SolidColorBrush(Colors.RosyBrown),
                ".bat" => new SolidColorBrush(Colors.Yellow),
                _ => new SolidColorBrush(Colors.LightGray),
            };
        }
        public object ConvertBack(object value, Type targetType, object parameter, string language) =>
            throw new NotImplementedException();
    }
}
