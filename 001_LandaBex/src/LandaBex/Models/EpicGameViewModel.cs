/*
 * Minimal display record for an Epic game: a name, an optional executable path and an optional
 * System.Drawing icon.
 */
using System.Drawing;

namespace LandaBex.Models
{
    public class EpicGameViewModel
    {
        public string Nombre { get; set; } = "";
        public string? RutaExe { get; set; }
        public System.Drawing.Image? Icono { get; set; }
    }
}
