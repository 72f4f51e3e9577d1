/*
 * Choices for what closing the window does: close, tray, or ask.
 */
namespace LandaBex
{
    public enum CloseBehavior
    {
        CloseAutomatically,
        MinimizeToTray,
        Ask
    }
}
