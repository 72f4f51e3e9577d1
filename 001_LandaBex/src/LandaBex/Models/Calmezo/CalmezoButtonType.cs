/*
 * Button kinds for Calmezo: Custom, or one of the fixed destinations.
 */
namespace LandaBex.Models.Calmezo
{
    public enum CalmezoButtonType
    {
        Custom,
        Steam,
        Sounds,
        Folder,
        Epic,
        PCGames,
        Stats,
    }
}
