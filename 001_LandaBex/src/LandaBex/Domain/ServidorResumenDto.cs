/*
 * Lighter server record with identity, location, image and connection fields but no executable or
 * log paths. It has the same operativo-based text and row brush as the full record.
 */
using Microsoft.UI.Xaml.Media;
using Windows.UI;

namespace LandaBex.Domain
{
    public sealed class ServidorResumenDto
    {
        public string id { get; set; } = null;
        public string nombre { get; set; } = null;

        public string localpath { get; set; } = null;
        public string serverlocation { get; set; }
        public string nombreEjecutable { get; set; } = null;
        public int operativo { get; set; }

        public string urlimage { get; set; }
        public string infoserver { get; set; }
        public string urlconection { get; set; }
        public string servidorescol { get; set; }

        // Solo presentación
        public string EstadoTexto => operativo == 1 ? "Operativo" : "Desactivado";

        /// <summary>
        /// As with the text above, only operativo 1 gives a transparent background, and each read
        /// builds a fresh brush.
        /// </summary>
        public Brush FondoFila => operativo == 1
            ? new SolidColorBrush(Microsoft.UI.Colors.Transparent)
            : new SolidColorBrush(Color.FromArgb(102, 102, 34, 34));
    }
}
