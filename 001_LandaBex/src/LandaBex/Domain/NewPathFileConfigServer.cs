/*
 * Describes a config file to register for a server. By default it is of type "text", editable, and
 * has empty, non-null id, name and path.
 */
namespace LandaBex.Domain;

public class NewPathFileConfigServer
{
    public string ServidorId { get; set; } = string.Empty;

    public string Nombre { get; set; } = string.Empty;

    public string RutaArchivo { get; set; } = string.Empty;

    public string? Descripcion { get; set; }

    public string Tipo { get; set; } = "text";

    public bool Editable { get; set; } = true;
}
