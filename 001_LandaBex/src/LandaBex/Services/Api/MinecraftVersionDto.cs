/*
 * Una entrada de los catálogos de ServerAPI: versión oficial de Minecraft, versión de NeoForge o
 * build de Paper. Los selectores muestran Id.
 */
namespace LandaBex.Services.Api;

public sealed class MinecraftVersionDto
{
    public string Id { get; set; } = string.Empty;
    public bool IsLatestRelease { get; set; }
}
