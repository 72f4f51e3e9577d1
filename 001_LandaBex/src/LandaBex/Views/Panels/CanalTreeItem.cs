/*
 * Mutable tree node pairing an untyped payload with its child nodes.
 */
namespace LandaBex.Views.Panels;

public class CanalTreeItem
{
    public object Data { get; set; } = default!;
    public List<CanalTreeItem> Children { get; set; } = new();
}
