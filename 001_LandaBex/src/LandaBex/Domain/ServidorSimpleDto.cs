/*
 * Server entry for lists that turns its icon and cover image into local cached paths by passing
 * remote URLs and file names to ImageCacheHelper.GetOrDownloadAsync. IconPath and ImagePath stay
 * empty until CargarIconoAsync and CargarImagenAsync are awaited. Neither property raises a change
 * notification, so readers see whatever value is set when they read it.
 */
using System.Threading.Tasks;
using WinIU3_Dalletro_Launcher.Helpers.Cache;

namespace LandaBex.Domain
{
    public class ServidorSimpleDto
    {
        private const string BaseImageUrl = "https://cdn.example/images/";

        public string Id { get; set; } = string.Empty;
        public string Nombre { get; set; } = string.Empty;
        public string Serverlocation { get; set; }
        public bool EstaActivo { get; set; }
        public bool PuedeAdministrar { get; set; }
        public bool EstaCambiandoEstado { get; set; }

        /// <summary>
        /// While a state change is running, the label is TextoCambioEstado; otherwise it is "Parar"
        /// for a running server and "Activar" for a stopped one.
        /// </summary>
        public string TextoAccionEstado => EstaCambiandoEstado
            ? TextoCambioEstado
            : (EstaActivo ? "Parar" : "Activar");
        public string Servidorescol { get; set; } = string.Empty;
        public string UrlConection { get; set; }
        public string UrlImage { get; set; }

        public string InfoServer { get; set; }

        public string? TextoCambioEstado { get; set; } = string.Empty;

        public string? IconPath { get; private set; } = string.Empty;

        public async Task CargarIconoAsync()
        {
            // The cache file name is the last path segment of Servidorescol, e.g. "icons/srv1.ico"
            // gives "srv1.ico"; a blank value falls back to default.ico, which matches the
            // fallback in RemoteIconUrl.
            string fileName = string.IsNullOrWhiteSpace(Servidorescol)
      ? "default.ico"
      : System.IO.Path.GetFileName(Servidorescol);

            IconPath = await WinIU3_Dalletro_Launcher.Helpers.Cache.ImageCacheHelper.GetOrDownloadAsync(
                RemoteIconUrl,
                fileName);
        }
        public string ImagePath { get; private set; } = string.Empty;

        public async Task CargarImagenAsync()
        {
            // With no image URL, ImagePath keeps its previous value, which is empty by default.
            if (string.IsNullOrWhiteSpace(UrlImage))
                return;

            string fileName = System.IO.Path.GetFileName(UrlImage);

            ImagePath = await WinIU3_Dalletro_Launcher.Helpers.Cache.ImageCacheHelper.GetOrDownloadAsync(
                UrlImage,
                fileName,
                "games");
        }

        // URL remota del icono.
        public string RemoteIconUrl => string.IsNullOrWhiteSpace(Servidorescol)
            ? "https://cdn.example/images/default.ico"
            : BaseImageUrl + Servidorescol;
    }
}
