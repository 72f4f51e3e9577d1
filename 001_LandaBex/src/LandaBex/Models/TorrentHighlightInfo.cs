/*
 * Carries the content for a highlighted torrent: a title, a description, a background image, a
 * list of screenshot strings (empty by default) and a video URL.
 */
namespace LandaBex.Models
{
    public class TorrentHighlightInfo
    {


        public string Titulo { get; set; }
        public string Descripcion { get; set; }

        public string BackgroundImage { get; set; }

        public List<string> Screenshots { get; set; } = new();

        public string VideoUrl { get; set; }
    }
}
