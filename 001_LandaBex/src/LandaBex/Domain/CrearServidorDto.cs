/*
 * Input for creating a server. It starts inactive with Operativo 0, a placeholder connection
 * address and trial info text, and the preview converter reads its image URL.
 */
namespace LandaBex.Domain;

public class CrearServidorDto
{
    public string? NombreServidor { get; set; } = null;
    public bool EstaActivo { get; set; } = false;
    public string InfoServer { get; set; } = "Servidor creado. En fase de pruebas.";
    public int Operativo { get; set; } = 0;
    public string UrlConexion { get; set; } = "play.example";
    public string? ServerLocation { get; set; }
    public int SteamAppId { get; set; }
    public string? SteamBeta { get; set; }
    public string? UrlImagenServidor { get; set; }
    public string? ServidorIcono { get; set; }  
    public string? UrlImagenLauncher { get; set; }
}
