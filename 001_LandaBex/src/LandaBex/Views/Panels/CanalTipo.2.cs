/*
 * Channel kinds handled here: group, voice, or text channels.
 */
namespace LandaBex.Views.Panels
{
    public enum CanalTipo
    {
        Grupo,
        Voz,
        Texto
    }
}
