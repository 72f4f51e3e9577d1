/*
 * Chooses the XAML template for a chat list entry. File items get the file template, and message
 * items are routed by their numeric item type. Everything else, including null, gets the link
 * template. The overload that takes a container delegates to the one-argument overload, so both
 * paths choose the same way.
 */
using LandaBex.Models.ChatMessages;
using LandaBex.Models.Voip;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Numerics;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Web;
using Windows.Foundation;
using WinRT.Interop;
using static System.Net.WebRequestMethods;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
namespace LandaBex.Helpers.Converters
{
    public sealed class ChatItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate? LinkTemplate { get; set; }
        public DataTemplate? ImageTemplate { get; set; }
        public DataTemplate? VideoTemplate { get; set; }
        public DataTemplate? FileTemplate { get; set; }

        protected override DataTemplate? SelectTemplateCore(object item)
        {
            if (item is null) return LinkTemplate;
            // This check runs before the message-type switch, so a file item never reaches that
            // switch.
            if (item is ChatMessageFileItemModel) return FileTemplate;

            if (item is ChatMessageItemModel ci)
            {
                // Type 3 is video and type 2 is image. If that template was never set, the link
                // template is used instead of the unset one.
                return ci.ItemType switch
                {
                    3 => VideoTemplate ?? LinkTemplate, // video
                    2 => ImageTemplate ?? LinkTemplate, // imagen
                    _ => LinkTemplate                    // link/markdown
                };
            }

            return LinkTemplate;
        }

        protected override DataTemplate? SelectTemplateCore(object item, DependencyObject container)
            => SelectTemplateCore(item);
    }
}
