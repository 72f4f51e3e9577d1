namespace LandaBex.Domain;

public enum ServerCreationStatus
{
    Creating,      // está creando el servidor en la API
    Downloading,   // está descargando el juego
    Verifying,     // está verificando el cliente local
    Ready,         // todo listo, abriendo launcher
    Failed         // falló algo
}
