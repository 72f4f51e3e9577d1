/*
 * Image search sources to choose from, plus Auto.
 */
namespace LandaBex.Helpers
{
    public enum ImageSourceType
    {
        Google,
        Bing,
        SteamGridDB,
        RAWG,
        IGDB,
        TMDB,
        GamesDB,
        QwantImages,
        Auto
    }
}
