/*
 * Finds the first visual-tree descendant of a given type, searching depth first. Each child is
 * tested before its own subtree, and earlier subtrees win over later siblings; the result is null
 * if there is no match.
 */
using Microsoft.UI.Xaml;

public static class UIHelper
{
    public static T? FindDescendant<T>(this DependencyObject parent)
        where T : DependencyObject
    {
        int count = Microsoft.UI.Xaml.Media.VisualTreeHelper.GetChildrenCount(parent);

        for (int i = 0; i < count; i++)
        {
            var child = Microsoft.UI.Xaml.Media.VisualTreeHelper.GetChild(parent, i);
            if (child is T tChild)
                return tChild;

            var descendant = FindDescendant<T>(child);
            if (descendant != null)
                return descendant;
        }

        return null;
    }
}
