/*
 * Holds a text description and a gameplay URL, both empty by default.
 */
namespace LandaBex.Helpers
{
    public class GameInfoResult
    {
        public string Descripcion { get; set; } = "";
        public string GameplayUrl { get; set; } = "";
    }
}
