namespace LandaBex.Models;

public class TorrentSharePayload
{
    public string Title { get; set; } = string.Empty;
    public string EncryptedTorrentBase64 { get; set; } = string.Empty;
    public string TorrentFileName { get; set; } = string.Empty;
    public string? ImageBase64 { get; set; }
    public string? ImageFileName { get; set; }
    public bool Compartir { get; set; }
    public string? Categoria { get; set; }
    public string? InfoFile { get; set; }

    public string? ArchivoPadreId { get; set; }   // 🔹 para siguiente temporada, parte de juego, etc.
    public string? Tipo { get; set; }             // "juego", "peli", etc. (opcional pero útil)
}
