/*
 * Immutable description of a channel, holding a title, a CanalTipo and an optional key and numeric
 * id set once in the constructor.
 */
namespace LandaBex.Views.Panels;

public sealed class CanalInfo
{
    public string Titulo { get; }
    public CanalTipo Tipo { get; }
    public string? Key { get; }
    public long? Id { get; }

    public CanalInfo(string titulo, CanalTipo tipo, string? key = null, long? id = null)
    {
        Titulo = titulo;
        Tipo = tipo;
        Key = key;
        Id = id;
    }

    /// <summary>
    /// Returning only the title makes controls that display the object as text show the channel's
    /// name.
    /// </summary>
    public override string ToString() => Titulo;
}
