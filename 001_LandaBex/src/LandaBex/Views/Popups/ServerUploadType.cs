/*
 * Upload targets for a server: its icon or the launcher image.
 */
namespace LandaBex.Views.Popups
{
    public enum ServerUploadType
    {
        Icon,
        LauncherImage
    }
}
