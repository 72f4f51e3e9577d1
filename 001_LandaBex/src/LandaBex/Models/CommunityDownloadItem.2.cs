/*
 * Holds one row of a community torrent list for binding: title, category, file details, image,
 * loading and expand state, and the action button's appearance. The button's text, color and
 * enabled state are derived on read from YaExiste and TieneVariantes. Those two setters raise
 * change events for the derived properties, so a bound button refreshes when either flag changes.
 * Only YaExiste, Imagen, IsExpanded, Descripcion, VideoUrl and TieneVariantes notify. The rest are
 * plain auto-properties, so changing them after binding won't update the view.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.UI.Xaml.Media.Imaging;

namespace LandaBex.Models
{
    public class CommunityDownloadItem : INotifyPropertyChanged
    {
        public int Id { get; set; }

        // ===============================================================
        //                 COLUMNA: Título del torrent
        // ===============================================================
        public string Titulo { get; set; } = string.Empty;

        public string Categoria { get; set; } = string.Empty;

        // ===============================================================
        //                 COLUMNA: Estado (Descargado / No descargado)
        // ===============================================================
        private bool _yaExiste;
        public bool YaExiste
        {
            get => _yaExiste;
            // BotonTexto, BotonHabilitado and BotonColor all read YaExiste, so all three are
            // raised here along with YaExiste itself.
            set
            {
                _yaExiste = value;
                Notify();
                Notify(nameof(BotonTexto));
                Notify(nameof(BotonHabilitado));
                Notify(nameof(BotonColor));
            }
        }

        // Texto dinámico del botón/acción
        public string BotonTexto =>
            YaExiste ? "Ya descargado" : TieneVariantes ? "Ver Torrents" : "Descargar Torrent";

        /// <summary>
        /// Only YaExiste matters here, so a row with variants is still enabled until it is marked
        /// downloaded.
        /// </summary>
        public bool BotonHabilitado => !YaExiste;

        // Color dinámico del botón/acción
        public string BotonColor =>
            YaExiste ? "#555555" : TieneVariantes ? "#2D6CE3" : "#27AE60";


        /// <summary>
        /// These view flags don't raise change events, so set them before the item is bound.
        /// </summary>
        public bool VistaConImagen { get; set; } = true;
        public bool VistaIcono { get; set; } = false;

        // ===============================================================
        //                      Ext. ORIGINAL DEL ARCHIVO
        // ===============================================================
        public string NombreOriginal { get; set; }


        // ===============================================================
        //                     Fecha de creación (compartido)
        // ===============================================================
        public DateTime CreadoEn { get; set; }


        // ===============================================================
        //                  Imagen/ICON del torrent
        // ===============================================================
        private BitmapImage _imagen;
        public BitmapImage Imagen
        {
            get => _imagen;
            set { _imagen = value; Notify(); }
        }

        // ===============================================================
        //                        Visibilidad
        // ===============================================================
        public bool IsLoading { get; set; }

        public bool Añadido { get; set; }

        public string? TempTorrentPath { get; set; }

        // ===============================================================
        //                      INotifyPropertyChanged
        // ===============================================================
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so a bare Notify() in a setter
        /// raises for that property. Derived properties must be passed explicitly with nameof.
        /// </summary>
        private void Notify([CallerMemberName] string property = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));

        // Control de expand/collapse
        private bool _isExpanded;
        public bool IsExpanded
        {
            get => _isExpanded;
            set { _isExpanded = value; Notify(); }
        }

        private string _descripcion = "";
        public string Descripcion
        {
            get => _descripcion;
            set { _descripcion = value; Notify(); }
        }

        private string _videoUrl = "";
        public string VideoUrl
        {
            get => _videoUrl;
            set { _videoUrl = value; Notify(); }
        }

        private bool _tieneVariantes;
        public bool TieneVariantes
        {
            get => _tieneVariantes;
            // BotonHabilitado doesn't depend on this flag, so it isn't raised. YaExiste still
            // takes precedence. For example, YaExiste false with TieneVariantes true gives "Ver
            // Torrents" and "#2D6CE3", while YaExiste true gives "Ya descargado" and "#555555"
            // whatever this flag is.
            set { _tieneVariantes = value; Notify(); Notify(nameof(BotonTexto)); Notify(nameof(BotonColor)); }
        }

    }
}
