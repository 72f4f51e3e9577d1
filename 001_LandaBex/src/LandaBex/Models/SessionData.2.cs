/*
 * Holds a signed-in session: provider, identity fields, base64 avatar image, token and machine
 * identifiers. Every string defaults to empty, and Fecha defaults to the UTC time when the object
 * is created.
 */
namespace LandaBex.Models;

public class SessionData
{
    public string Provider { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public string Nombre { get; set; } = string.Empty;
    public string Gamertag { get; set; } = string.Empty;
    public string ImagenBase64 { get; set; } = string.Empty;
    public string Token { get; set; } = string.Empty;
    public string Cpuid { get; set; } = string.Empty;
    public string Gpuid { get; set; } = string.Empty;
    public string WindowsUser { get; set; } = string.Empty;
    public DateTime Fecha { get; set; } = DateTime.UtcNow;
}
