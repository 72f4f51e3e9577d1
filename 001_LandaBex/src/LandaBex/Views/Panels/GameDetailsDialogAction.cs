/*
 * Outcome of the game details dialog: closed, play or uninstall.
 */
namespace LandaBex.Views.Panels;

public enum GameDetailsDialogAction
{
    Close,
    Play,
    Uninstall
}
