/*
 * Un .jar de la carpeta mods del servidor, con su SHA-256 para compararlo con la copia del cliente.
 */
namespace LandaBex.Services.Api;

public sealed class ServerModFileDto
{
    public string FileName { get; set; } = string.Empty;
    public string? DisplayName { get; set; }
    public string? IconUrl { get; set; }
    public string? ModId { get; set; }
    public long Length { get; set; }
    public string Sha256 { get; set; } = string.Empty;
}
