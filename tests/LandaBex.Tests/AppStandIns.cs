// Stand-ins so the linked app files compile on net10.0: SteamHelper.cs names these WinUI and
// Windows Forms namespaces without using a type from them, and the community DTOs use the app's
// ComentarioViewModel, whose file (Models/Comunidad/ComentarioViewModel.cs) needs WinUI.
namespace Microsoft.UI.Dispatching { }
namespace System.Windows.Forms { }
// ChatMessageFileItemModel.2.cs names these two the same way.
namespace Microsoft.UI.Text { }
namespace Microsoft.UI.Xaml.Controls { }

namespace LandaBex.Models.Comunidad
{
    public class ComentarioViewModel
    {
        public long AutorId { get; set; }
        public string AutorGamertag { get; set; }
        public string AvatarUrl { get; set; }
        public string Contenido { get; set; }
        public System.DateTime CreadoEn { get; set; }
    }
}
