/*
 * A XAML binding converter that colors a torrent generation status: completed is green, generating
 * orange and failed red. Any other status, or a value that is not a status, is gray. It works one
 * way only, because ConvertBack throws.
 */
using System;
using Microsoft.UI;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;

public class TorrentStatusToBrush : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        if (value is not TorrentGenerationStatus status)
            return new SolidColorBrush(Colors.Gray);

        return status switch
        {
            TorrentGenerationStatus.Completado => new SolidColorBrush(Colors.Green),
            TorrentGenerationStatus.Generando => new SolidColorBrush(Colors.Orange),
            TorrentGenerationStatus.Fallido => new SolidColorBrush(Colors.Red),
            _ => new SolidColorBrush(Colors.Gray) // Pendiente
        };
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
        => throw new NotSupportedException();
}
