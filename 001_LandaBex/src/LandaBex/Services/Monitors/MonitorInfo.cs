using Windows.Graphics;

namespace LandaBex.Services.Monitors
{
    /// <summary>
    /// Pantalla conectada: nombre de dispositivo (\\.\DISPLAY1), área completa y de trabajo en píxeles, tamaño físico en mm y DPI.
    /// </summary>
    public class MonitorInfo
    {
        public string DeviceName { get; set; } = string.Empty;
        public string FriendlyName { get; set; } = string.Empty;
        public RectInt32 Bounds { get; set; }
        public RectInt32 WorkArea { get; set; }
        public int PhysicalWidth { get; set; }
        public int PhysicalHeight { get; set; }
        public uint DpiX { get; set; }
        public uint DpiY { get; set; }
        public bool IsPrimary { get; set; }
        public int Width => Bounds.Width;
        public int Height => Bounds.Height;
    }
}
