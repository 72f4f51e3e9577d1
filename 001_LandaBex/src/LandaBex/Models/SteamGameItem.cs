/*
 * Holds a Steam app for a WinUI list: id, name, icon path, a ready ImageSource for Image.Source,
 * and an enabled flag. Strings start empty, and IconSource is set separately from IconPath.
 */
using Microsoft.UI.Xaml.Media; // para ImageSource

namespace LandaBex.Models
{
    public class SteamGameItem
    {
        public string AppId { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string IconPath { get; set; } = string.Empty;

        // Fuente de la imagen (porque en WinUI3 Image.Source espera ImageSource)
        public ImageSource? IconSource { get; set; }

        public bool IsEnabled { get; set; } // Para escaneo manual futuro
    }
}
