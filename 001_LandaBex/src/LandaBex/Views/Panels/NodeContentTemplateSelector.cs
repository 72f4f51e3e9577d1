/*
 * Chooses a XAML data template for tree entries by checking the type of each TreeViewNode's
 * content, so users and channels render differently.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using LandaBex.Models.Voip;

namespace LandaBex.Views.Panels;

public sealed class NodeContentTemplateSelector : DataTemplateSelector
{
    public DataTemplate CanalTemplate { get; set; } = default!;
    public DataTemplate UsuarioTemplate { get; set; } = default!;

    protected override DataTemplate SelectTemplateCore(object item)
    {
        // 👇 ojo: contenido del TreeViewNode
        if (item is TreeViewNode node)
        {
            if (node.Content is UsuarioCanal) return UsuarioTemplate;
            if (node.Content is CanalInfo) return CanalTemplate;
        }
        // Any other content, and any item that is not a TreeViewNode, falls back to the channel
        // template.
        return CanalTemplate;
    }
}
