/*
 * Un mod del servidor que depende del que se quiere quitar y que se quitaría con él.
 */
namespace LandaBex.Services.Api;

public sealed class ServerModRemovalItemDto
{
    public string FileName { get; set; } = string.Empty;
    public string DisplayName { get; set; } = string.Empty;
}
