/*
 * Choices for what closing the window does: exit, hide to the tray, or ask.
 */
namespace LandaBex;

public enum CloseBehavior
{
    CloseAutomatically,   // Cerrar completamente
    MinimizeToTray,       // Minimizar al tray
    Ask                   // Preguntar al usuario
}
