/*
 * Describes one emulator system by value and label, with a game count and a display image that
 * defaults to a packaged arcade asset.
 */
namespace LandaBex.Models
{
    public class EmulatorSystemItem
    {
        public string Value { get; set; } = string.Empty; 
        public string Label { get; set; } = string.Empty;  
        public string ImagePath { get; set; } = "ms-appx:///Assets/arcade.png";
        public int GameCount { get; set; }
    }
}
