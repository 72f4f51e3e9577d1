using System;
using System.IO;

namespace LandaBex.Helpers
{
    /// <summary>
    /// Rutas de los torrents: los .torrent, sus .json y categories.json en RootFolder, las
    /// portadas en ImagesRoot y cada descarga en su carpeta bajo DownloadsRoot.
    /// </summary>
    public static class TorrentPaths
    {
        public static string RootFolder { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "Inutil_Launcher", "torrents");

        public static string ImagesRoot => Path.Combine(RootFolder, "images");

        private static string _downloadsRoot = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
            "Downloads", "Inutil_Launcher");

        // Una carpeta de descargas en blanco en los ajustes deja la de por defecto
        public static string DownloadsRoot
        {
            get => _downloadsRoot;
            set { if (!string.IsNullOrWhiteSpace(value)) _downloadsRoot = value; }
        }

        public static string GetTorrentFile(string id) => Path.Combine(RootFolder, id + ".torrent");

        public static string GetTorrentJson(string id) => Path.Combine(RootFolder, id + ".json");

        public static string GetTorrentJsonPath(string id) => GetTorrentJson(id);

        public static string GetTorrentImage(string id, string extension) => Path.Combine(ImagesRoot, id + extension);

        public static string GetTorrentDownloadFolder(string id)
        {
            string carpeta = Path.Combine(DownloadsRoot, id);
            Directory.CreateDirectory(carpeta);
            return carpeta;
        }

        public static string GetTemp()
        {
            string carpeta = Path.Combine(RootFolder, "temp");
            Directory.CreateDirectory(carpeta);
            return carpeta;
        }
    }
}
