/*
 * Which server artwork a resource is: icon, image or cover.
 */
namespace LandaBex.Views.Popups
{
    public enum ServerResourceType
    {
        Icon,
        Image,
        Cover
    }
}
