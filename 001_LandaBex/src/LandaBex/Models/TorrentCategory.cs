/*
 * Describes a torrent category with a fresh GUID per instance, a name, a sort order, and an
 * optional icon glyph and WinUI brush color.
 */
using System;
using Microsoft.UI.Xaml.Media;

namespace LandaBex.Models
{
    public class TorrentCategory
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Name { get; set; } = "";
        public int Order { get; set; } = 0;  // ← número mínimo ahora
        public string? IconGlyph { get; set; }
        public Brush? IconColor { get; set; }
    }
}
