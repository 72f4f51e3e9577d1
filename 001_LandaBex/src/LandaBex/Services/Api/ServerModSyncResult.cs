/*
 * Recuento de una comprobación o sincronización de mods hecha por ServerModSyncService.
 */
namespace LandaBex.Services.Api;

public sealed class ServerModSyncResult
{
    public int Added { get; set; }
    public int Updated { get; set; }
    public int Removed { get; set; }
    /// <summary>Mods quitados del servidor que se conservan porque se modificaron a mano.</summary>
    public int Preserved { get; set; }
    /// <summary>Nada que descargar ni quitar: los mods del cliente coinciden con los del servidor.</summary>
    public bool IsCurrent => Added == 0 && Updated == 0 && Removed == 0;
}
