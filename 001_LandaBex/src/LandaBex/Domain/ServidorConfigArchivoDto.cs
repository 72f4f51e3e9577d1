/*
 * A listing entry for a server config file, with its id, owning server, name, type, editability
 * and optional description, but no content.
 */
namespace LandaBex.Domain;

public class ServidorConfigArchivoDto
{
    public int Id { get; set; }
    public string ServidorId { get; set; }
    public string Nombre { get; set; }
    public string Tipo { get; set; }
    public bool Editable { get; set; }
    public string? Descripcion { get; set; }
}
