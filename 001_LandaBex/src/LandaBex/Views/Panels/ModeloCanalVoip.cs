/*
 * Holds display data for a voice-chat channel tree and community sidebar. CanalInfo is a read-only
 * channel record that shows its title through ToString, and CanalTreeItem pairs any object with
 * child items to build nested trees. Sidebar items derive initials only when no icon exists, and
 * the selector picks a XAML template from each TreeViewNode's content type.
 */
using LandaBex.Models.Voip;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LandaBex.Views.Panels
{

    public sealed class CanalInfo
    {
        public string Titulo { get; }
        public CanalTipo Tipo { get; }
        public string Key { get; }
        public bool CanManage { get; }
        public long? Id { get; }

        public CanalInfo(string titulo, CanalTipo tipo, string key = null, long? id = null, bool canManage = false)
        {
            Titulo = titulo;
            Tipo = tipo;
            Key = key;
            Id = id;
            CanManage = canManage;
        }
        public override string ToString() => Titulo;
    }

    public class CanalTreeItem
    {
        public object Data { get; set; }
        /// <summary>
        /// Starts as an empty list so children can be added without a null check; leaf items keep
        /// it empty.
        /// </summary>
        public List<CanalTreeItem> Children { get; set; } = new List<CanalTreeItem>();
    }

    public sealed class VoipCommunitySidebarItem
    {
        public long Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Description { get; set; }
        public string ImageUrl { get; set; }
        public string IconBase64 { get; set; }
        public string IconContentType { get; set; }
        public ImageSource IconSource { get; set; }
        public bool IsLocalDefault { get; set; }
        public bool IsPrivate { get; set; }
        public bool CanManage { get; set; }

        public string Initials
        {
            get
            {
                // An icon source or non-blank image URL means an image is shown, so no initials
                // are produced.
                if (IconSource != null || !string.IsNullOrWhiteSpace(ImageUrl))
                    return string.Empty;

                var parts = Name.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                // First letter of at most two words, upper-cased: "ana maria lopez" gives "AM".
                var value = string.Concat(parts.Take(2).Select(x => x[0].ToString().ToUpperInvariant()));
                // A blank name yields no parts, so the fixed fallback is returned.
                return string.IsNullOrWhiteSpace(value) ? "VO" : value;
            }
        }
    }

    public sealed class NodeContentTemplateSelector : DataTemplateSelector
    {
        public DataTemplate CanalTemplate { get; set; }
        public DataTemplate UsuarioTemplate { get; set; }

        protected override DataTemplate SelectTemplateCore(object item)
        {
            var node = item as TreeViewNode;
            if (node != null)
            {
                if (node.Content is UsuarioCanal) return UsuarioTemplate;
                if (node.Content is CanalInfo) return CanalTemplate;
            }
            // Items that are not TreeViewNodes, or whose content is neither type, get the channel
            // template.
            return CanalTemplate;
        }
    }
}
