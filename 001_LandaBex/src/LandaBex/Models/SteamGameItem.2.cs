/*
 * Lightweight Steam game row holding app id, name, icon file path and an enabled flag.
 */
using Microsoft.UI.Xaml.Media.Imaging;

namespace LandaBex.Models
{
    public class SteamGameItem
    {
        public string AppId { get; set; }
        public string Name { get; set; }
        public string IconPath { get; set; }
        public bool IsEnabled { get; set; }
    }
}
