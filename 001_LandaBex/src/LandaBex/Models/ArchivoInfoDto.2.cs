namespace LandaBex.Models;

public class ArchivoInfoDto
{
    public long Id { get; set; }
    public string NombreOriginal { get; set; }
    public string Titulo { get; set; } = string.Empty; // Título proporcionado por el usuario al subir el archivo
    public string? ImagenNombre { get; set; }
    public bool Compartir { get; set; }
    public DateTime CreadoEn { get; set; }
}
