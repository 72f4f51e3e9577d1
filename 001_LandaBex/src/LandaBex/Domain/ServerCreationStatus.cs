/*
 * Stages of creating a server, ending in either Ready or Failed.
 */
namespace LandaBex.Domain;

public enum ServerCreationStatus
{
    Creating,   // creando proceso en BD
    Downloading,
    Verifying,
    Ready,      // todo OK
    Failed      // error en creación/descarga
}
