/*
 * Carries a torrent being shared. The image and the encrypted torrent travel as Base64 strings
 * together with their file names, a Compartir flag, a category, an info file, a parent id and a
 * type.
 */
namespace LandaBex.Models
{
    public class TorrentSharePayload
    {
        public string Title { get; set; } = string.Empty;

        /// <summary>
        /// ImageBase64 and ImageFileName have no default, so unlike the torrent fields they stay
        /// null when not set.
        /// </summary>
        public string ImageBase64 { get; set; }

        public string ImageFileName { get; set; }

        public string EncryptedTorrentBase64 { get; set; } = string.Empty;

        public string TorrentFileName { get; set; } = string.Empty;

        public bool Compartir { get; set; }


        public string Categoria { get; set; }

        public string InfoFile { get; set; }
        public string ArchivoPadreId { get; set; }
        public string Tipo { get; set; }
    }
}
