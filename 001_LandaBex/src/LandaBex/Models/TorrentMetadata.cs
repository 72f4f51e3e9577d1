/*
 * Stores a torrent's identifying data for saving or listing: its id, title, app image, torrent
 * file and magnet URI, along with a stored progress value and a category.
 */
using System;

namespace LandaBex.Models
{
    public class TorrentMetadata
    {

        public double Progress { get; set; }

        public string Category { get; set; }


        public string Id { get; set; } = "";
        public string Title { get; set; } = "";
        public string Image { get; set; } = "";      // ← imagen en la app
        public string TorrentFile { get; set; } = "";
        public string MagnetUri { get; set; } = "";
    }
}
