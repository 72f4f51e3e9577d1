/*
 * A name and URL pair; default! leaves both null until assigned, despite their non-nullable types.
 */
namespace LandaBex.Domain;

public class ServerResourceDto
{
    public string Nombre { get; set; } = default!;
    public string Url { get; set; } = default!;
}
