/*
 * Un proceso abierto que el selector de juegos del panel de rendimiento ofrece para crear un
 * perfil de optimizacion.
 */
namespace LandaBex.Views.Panels
{
    public sealed class RunningGameProcessItem
    {
        public int ProcessId { get; set; }
        public string Name { get; set; } = "";
        public string Path { get; set; } = "";
        public string WindowTitle { get; set; } = "";

        public string ProcessName => Name;
        public RunningGameInstallation Installation => new() { ExecutablePath = Path };
        public string Detail => $"PID {ProcessId} | {Path}";
    }
}
