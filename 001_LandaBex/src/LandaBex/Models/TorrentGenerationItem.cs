/*
 * Represents one row in a torrent-creation list: the file name, magnet link and output path, plus
 * a generation status. Only Estado and Error raise change events. Every Estado assignment also
 * re-raises the four values derived from it, so the retry flag, the done flag, the text, the icon
 * and the color brush stay in sync with a single setter.
 */
using Microsoft.UI.Xaml.Media;
using Microsoft.UI;

using System.ComponentModel;

namespace LandaBex.Models
{
    public class TorrentGenerationItem : INotifyPropertyChanged
    {
        

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name, which callers pass with nameof.
        /// </summary>
        private void Raise(string p)
        {
            PropertyChanged?.Invoke(
                this,
                new PropertyChangedEventArgs(p)
            );
        }

        /// <summary>
        /// NombreArchivo, MagnetLink and RutaSalida raise no events, so changing them after they
        /// are bound will not refresh the view.
        /// </summary>
        public string NombreArchivo { get; set; }

        public string MagnetLink { get; set; }

        public string RutaSalida { get; set; }

        private TorrentGenerationStatus _estado;
        /// <summary>
        /// There is no equality check here. Every assignment raises Estado and the five properties
        /// computed from it, even when the value is unchanged.
        /// </summary>
        public TorrentGenerationStatus Estado
        {
            get => _estado;
            set
            {
                _estado = value;

                Raise(nameof(Estado));
                Raise(nameof(PuedeReintentar));
                Raise(nameof(Creado));
                Raise(nameof(EstadoTexto));
                Raise(nameof(EstadoIcono));
                Raise(nameof(EstadoBrush));
            }
        }

        private string _error;
        public string Error
        {
            get => _error;
            set
            {
                _error = value;
                Raise(nameof(Error));
            }
        }

        /// <summary>
        /// Only a failed generation offers a retry. Creado is the matching flag for the completed
        /// state.
        /// </summary>
        public bool PuedeReintentar =>
            Estado == TorrentGenerationStatus.Fallido;

        public bool Creado =>
            Estado == TorrentGenerationStatus.Completado;

        public string EstadoTexto
        {
            get
            {
                // Any status outside the three listed cases gives an empty label. EstadoIcono
                // follows the same rule.
                switch (Estado)
                {
                    case TorrentGenerationStatus.Generando:
                        return "Generando";

                    case TorrentGenerationStatus.Completado:
                        return "Completado";

                    case TorrentGenerationStatus.Fallido:
                        return "Fallido";

                    default:
                        return "";
                }
            }
        }

        public string EstadoIcono
        {
            get
            {
                switch (Estado)
                {
                    case TorrentGenerationStatus.Generando:
                        return "⏳";

                    case TorrentGenerationStatus.Completado:
                        return "🟢";

                    case TorrentGenerationStatus.Fallido:
                        return "🔴";

                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// A new brush is built on each read. Gray covers any status not handled above.
        /// </summary>
        public SolidColorBrush EstadoBrush
        {
            get
            {
                switch (Estado)
                {
                    case TorrentGenerationStatus.Generando:
                        return new SolidColorBrush(Colors.Orange);

                    case TorrentGenerationStatus.Completado:
                        return new SolidColorBrush(Colors.Green);

                    case TorrentGenerationStatus.Fallido:
                        return new SolidColorBrush(Colors.Red);

                    default:
                        return new SolidColorBrush(Colors.Gray);
                }
            }
        }
    }
}
