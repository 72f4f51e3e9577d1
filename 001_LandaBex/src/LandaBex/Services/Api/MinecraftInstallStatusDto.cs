/*
 * Progreso de la última operación de un servidor (instalación, instalación de plugin, …).
 */
namespace LandaBex.Services.Api;

public sealed class MinecraftInstallStatusDto
{
    public string Operation { get; set; } = string.Empty;
    /// <summary>"Completed" cuando la operación terminó bien.</summary>
    public string State { get; set; } = string.Empty;
    public string CurrentStep { get; set; } = string.Empty;
    public int ProgressPercent { get; set; }
    public string? Message { get; set; }
    public string? Error { get; set; }
}
