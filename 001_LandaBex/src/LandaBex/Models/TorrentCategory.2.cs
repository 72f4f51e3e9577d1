/*
 * Torrent category given a new Guid on creation, with a sort order, optional icon glyph and icon
 * brush.
 */
using Microsoft.UI.Xaml.Media;

namespace LandaBex.Models;

public class TorrentCategory
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string Name { get; set; } = "";
    public int Order { get; set; } = 0;

    public string? IconGlyph { get; set; }
    public Brush? IconColor { get; set; }
}
