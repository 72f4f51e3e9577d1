/*
 * Instalacion a la que pertenece un proceso abierto del selector de juegos: su ejecutable.
 */
namespace LandaBex.Views.Panels
{
    public sealed class RunningGameInstallation
    {
        public string ExecutablePath { get; set; } = "";
    }
}
