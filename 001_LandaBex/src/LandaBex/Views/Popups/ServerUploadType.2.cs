/*
 * Kinds of server upload: an icon or a launcher image.
 */
namespace LandaBex.Views.Popups
{
    public enum ServerUploadType
    {
        Icon,
        LauncherImage
    }
}
