/*
 * Layouts for showing a platform's games: icons, cards, list or cover flow.
 */
namespace LandaBex.Views.Panels;

public enum GamesPlatformViewMode
{
    Icons,
    Cards,
    List,
    Coverflow
}
