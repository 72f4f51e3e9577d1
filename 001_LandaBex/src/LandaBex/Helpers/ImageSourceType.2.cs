/*
 * Image search providers a lookup can be set to, plus an Auto choice.
 */
using Microsoft.UI.Xaml.Media.Imaging;
using System.Net.Http;
using System.Text.Json;
using System.Web;
using HtmlAgilityPack;

namespace LandaBex.Helpers;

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
    Auto // Intentar en orden configurado
}
