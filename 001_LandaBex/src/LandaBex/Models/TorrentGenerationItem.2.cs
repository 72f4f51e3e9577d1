/*
 * Tracks one file's torrent generation for binding. Estado drives the retry flag, the created
 * flag, and the status text, emoji icon and brush. Its setter raises events for Estado and all
 * five derived values, so one assignment updates the whole row. Error notifies on its own.
 * NombreArchivo, MagnetLink and RutaSalida are plain properties with no events.
 */
using System.ComponentModel;
using Microsoft.UI.Xaml.Media;

namespace LandaBex.Models
{
    public class TorrentGenerationItem : INotifyPropertyChanged
    {
        public string NombreArchivo { get; set; }

        private TorrentGenerationStatus _estado;
        private string _error;

        public event PropertyChangedEventHandler PropertyChanged;

        private void Raise(string p) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(p));

        public string MagnetLink { get; set; }
        public string RutaSalida { get; set; }

        public TorrentGenerationStatus Estado
        {
            get => _estado;
            set
            {
                // There is no equality check, so assigning the same state again still raises all
                // six events.
                _estado = value;
                Raise(nameof(Estado));
                Raise(nameof(PuedeReintentar));
                Raise(nameof(Creado));
                Raise(nameof(EstadoTexto));
                Raise(nameof(EstadoIcono));
                Raise(nameof(EstadoBrush));
            }
        }

        public string Error
        {
            get => _error;
            set { _error = value; Raise(nameof(Error)); }
        }

        /// <summary>
        /// Retry is offered only after a failure, and Creado is true only for Completado.
        /// </summary>
        public bool PuedeReintentar => Estado == TorrentGenerationStatus.Fallido;
        public bool Creado => Estado == TorrentGenerationStatus.Completado;

        /// <summary>
        /// States other than Generando, Completado and Fallido give empty text and icon here and a
        /// gray brush below.
        /// </summary>
        public string EstadoTexto => Estado switch
        {
            TorrentGenerationStatus.Generando => "Generando",
            TorrentGenerationStatus.Completado => "Completado",
            TorrentGenerationStatus.Fallido => "Fallido",
            _ => ""
        };

        public string EstadoIcono => Estado switch
        {
            TorrentGenerationStatus.Generando => "⏳",
            TorrentGenerationStatus.Completado => "🟢",
            TorrentGenerationStatus.Fallido => "🔴",
            _ => ""
        };

        /// <summary>
        /// A new SolidColorBrush is allocated on each read.
        /// </summary>
        public SolidColorBrush EstadoBrush => Estado switch
        {
            TorrentGenerationStatus.Generando => new SolidColorBrush(Microsoft.UI.Colors.Orange),
            TorrentGenerationStatus.Completado => new SolidColorBrush(Microsoft.UI.Colors.Green),
            TorrentGenerationStatus.Fallido => new SolidColorBrush(Microsoft.UI.Colors.Red),
            _ => new SolidColorBrush(Microsoft.UI.Colors.Gray)
        };
    }
}
