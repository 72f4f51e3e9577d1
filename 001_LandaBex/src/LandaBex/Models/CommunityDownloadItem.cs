/*
 * Backs one card on the community download page with server data, a cover image, a description and
 * video filled on expand, and flags for view mode and state. YaExiste and TieneVariantes drive the
 * computed download button text, enabled state and color; their setters raise changes for those
 * computed properties so bindings refresh. Only properties with backing fields notify, while the
 * auto-properties change silently.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.UI.Xaml.Media.Imaging;

namespace LandaBex.Models
{
    /// <summary>
    /// Modelo de item de la pagina Community Download.
    ///
    /// Se expande/contrae de forma independiente en cada tarjeta via IsExpanded.
    /// Implementa INotifyPropertyChanged para que los cambios de estado
    /// (yaExiste, tieneVariantes) se reflejen en la interfaz sin llamadas manuales.
    /// </summary>
    public class CommunityDownloadItem : INotifyPropertyChanged
    {
        // ---- Datos del servidor ----
        public int Id { get; set; }
        public string Titulo { get; set; } = string.Empty;
        /// <summary>
        /// Has no default, so it stays null unless set.
        /// </summary>
        public string NombreOriginal { get; set; }
        public string Categoria { get; set; } = string.Empty;
        public DateTime CreadoEn { get; set; }
        /// <summary>
        /// Ruta o URL de la portada tal como la da el servidor (absoluta o relativa a él).
        /// </summary>
        public string? ImagenUrl { get; set; }

        // ---- Imagen ----
        private BitmapImage? _imagen;
        /// <summary>
        /// Notifies on every set, even when the value is unchanged.
        /// </summary>
        public BitmapImage? Imagen
        {
            get => _imagen;
            set { _imagen = value; Notify(); }
        }

        /// <summary>
        /// Carga la portada desde la URL, o usa el bitmap ya creado, decodificado al tamaño dado.
        /// </summary>
        public void CargarImagenDesdeUrl(string? url, BitmapImage? bitmap, int ancho, int alto)
        {
            bitmap ??= new BitmapImage(new Uri(url!));
            bitmap.DecodePixelWidth = ancho;
            bitmap.DecodePixelHeight = alto;
            Imagen = bitmap;
        }

        // ---- Expansion (independiente por item) ----
        private bool _isExpanded = false;
        public bool IsExpanded
        {
            get => _isExpanded;
            set { _isExpanded = value; Notify(); }
        }

        // ---- Descripcion y video (cargados al expandir) ----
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

        // ---- Controles de presentacion ----
        public bool VistaConImagen { get; set; } = true;
        public bool VistaIcono { get; set; } = false;

        // ---- Estado ----
        public bool IsLoading { get; set; } = false;

        private bool _tieneVariantes = false;
        /// <summary>
        /// Also raises BotonTexto, whose wording depends on this flag while YaExiste is false.
        /// </summary>
        public bool TieneVariantes
        {
            get => _tieneVariantes;
            set { _tieneVariantes = value; Notify(); Notify(nameof(BotonTexto)); Notify(nameof(BotonColor)); }
        }

        private bool _yaExiste = false;
        /// <summary>
        /// Raises changes for the button text, enabled state and color, because each of them reads
        /// this flag.
        /// </summary>
        public bool YaExiste
        {
            get => _yaExiste;
            set { _yaExiste = value; Notify(); Notify(nameof(BotonTexto)); Notify(nameof(BotonHabilitado)); Notify(nameof(BotonColor)); }
        }

        /// <summary>
        /// Auto-property; setting it raises no change event.
        /// </summary>
        public bool Añadido { get; set; } = false;

        // ---- Datos temporales ----
        public string? TempTorrentPath { get; set; }

        // ---- Propiedades calculadas para el boton ----
        public string BotonTexto
            => YaExiste      ? "Ya descargado"
             : TieneVariantes ? "Ver Torrents"
             :                  "Descargar Torrent";

        /// <summary>
        /// Disabled only once the item is already downloaded; variants do not affect it.
        /// </summary>
        public bool BotonHabilitado
            => !YaExiste;

        /// <summary>
        /// Uses the same priority as BotonTexto: downloaded gives grey #555555, variants give blue
        /// #2D6CE3, otherwise green #27AE60. For example, YaExiste false with TieneVariantes true
        /// shows Ver Torrents in blue.
        /// </summary>
        public string BotonColor
            => YaExiste       ? "#555555"
             : TieneVariantes ? "#2D6CE3"
             :                  "#27AE60";

        // ---- INotifyPropertyChanged ----
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so a bare Notify() inside a
        /// setter reports that property.
        /// </summary>
        private void Notify([CallerMemberName] string? property = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
    }
}
