/*
 * A config file's content with its file id, name and type; the content may be null.
 */
namespace LandaBex.Domain;

public class ServidorConfigContenidoDto
{
    public int ArchivoId { get; set; }
    public string Nombre { get; set; }
    public string Tipo { get; set; }
    public string? Contenido { get; set; }
}
