/*
 * Holds one deep-scan result: a selection flag, name, executable path, WinUI icon, and size in
 * bytes with a megabyte label. None of its properties raise change notifications.
 */
using Microsoft.UI.Xaml.Media.Imaging; // Necesario para mostrar iconos en WinUI 3

namespace LandaBex.Models
{
    /// <summary>
    /// Modelo para representar un juego detectado en el escaneo profundo.
    /// </summary>
    public class PCGameDetected
    {
        public bool IsSelected { get; set; } // ← para checkbox

        public string? Nombre { get; set; }

        public string? RutaEjecutable { get; set; }

        public BitmapImage? Icono { get; set; }

        public long Tamano { get; set; }

        /// <summary>
        /// Integer division truncates to whole megabytes, e.g. 1,572,864 bytes gives 1 MB and
        /// anything under 1,048,576 bytes gives 0 MB.
        /// </summary>
        public string TamanoReadable => $"{Tamano / 1024 / 1024} MB";
    }
}
