/*
 * Persistable torrent summary: id, title, image, progress, torrent file path and optional
 * category.
 */
namespace LandaBex.Models;

public class TorrentMetadata
{
    public string Id { get; set; } = "";
    public string Title { get; set; } = "";
    public string Image { get; set; } = "";
    public double Progress { get; set; }
    public string TorrentFile { get; set; } = "";
    public string? Category { get; set; }
}
