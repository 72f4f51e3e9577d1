/*
 * Un mod quitado del servidor; los clientes sincronizados borran su copia si el SHA-256 coincide.
 */
namespace LandaBex.Services.Api;

public sealed class RemovedServerModDto
{
    public string FileName { get; set; } = string.Empty;
    public string Sha256 { get; set; } = string.Empty;
}
