/*
 * Holds one game server record with its executable, log, update, connection and stop paths.
 * Read-only properties turn the numeric operativo flag into display text and a row background.
 * Only operativo equal to 1 counts as running; any other value reads as deactivated, whatever
 * estaActivo says.
 */
using Microsoft.UI.Xaml.Media;
using Windows.UI;

namespace LandaBex.Domain
{
    public class ServidorDto
    {
        public string id { get; set; }
        public string nombre { get; set; }

        public string localpath { get; set; }
        public string serverlocation { get; set; }
        public string rutaEjecutable { get; set; }
        public string rutaLog { get; set; }
        public bool estaActivo { get; set; }
        public string nombreEjecutable { get; set; }
        public string updatepath { get; set; }
        public string urlimage { get; set; }
        public string urlconection { get; set; }
        public string infoserver { get; set; }
        public string servidorescol { get; set; }
        public string claveArgs { get; set; }
        public string commandline { get; set; }
        public int operativo { get; set; }
        public string rutaStopServer { get; set; }

        // ✨ Solo agregamos lógica de presentación
        public bool EsOperativo => operativo == 1;

        public string EstadoTexto => operativo == 1 ? "Operativo" : "Desactivado";

        /// <summary>
        /// Builds a new brush on every read; alpha 102 of 255 leaves the tint partly see-through
        /// over the row.
        /// </summary>
        public Brush FondoFila => operativo == 1
            ? new SolidColorBrush(Microsoft.UI.Colors.Transparent)
            : new SolidColorBrush(Color.FromArgb(102, 102, 34, 34));
    }
}
