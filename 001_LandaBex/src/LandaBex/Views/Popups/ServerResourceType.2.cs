/*
 * Kinds of server image resource: icon, image, or cover.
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
