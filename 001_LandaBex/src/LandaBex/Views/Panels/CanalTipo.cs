/*
 * Channel kinds: group, voice or text.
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
