/*
 * Display data for a highlighted torrent: title, description, screenshot list, background image
 * and video URL.
 */
using System.Collections.Generic;

namespace LandaBex.Models;

public class TorrentHighlightInfo
{
    public string Titulo { get; set; }
    public string Descripcion { get; set; }
    public List<string> Screenshots { get; set; } = new();
    public string BackgroundImage { get; set; }
    public string VideoUrl { get; set; }
}
