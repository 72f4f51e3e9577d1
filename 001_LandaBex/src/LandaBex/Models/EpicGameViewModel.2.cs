/*
 * Holds the name, executable path and System.Drawing icon for one displayed Epic game.
 */
using System.Drawing;

namespace LandaBex.Models
{
    public class EpicGameViewModel
    {
        public string Nombre { get; set; } = "";
        public string RutaExe { get; set; }
        public Image Icono { get; set; }  
    }
}
