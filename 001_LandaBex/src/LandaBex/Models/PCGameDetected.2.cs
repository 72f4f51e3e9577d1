/*
 * Detected PC game row with a selection flag. TamanoReadable uses integer division by 1,048,576,
 * so 1,572,864 bytes shows "1 MB".
 */
using Microsoft.UI.Xaml.Media.Imaging;

namespace LandaBex.Models
{
    public class PCGameDetected
    {
        public bool IsSelected { get; set; }
        public string Nombre { get; set; }
        public string RutaEjecutable { get; set; }
        public BitmapImage Icono { get; set; }
        public long Tamano { get; set; }
        public string TamanoReadable => $"{Tamano / (1024 * 1024)} MB";
    }
}
