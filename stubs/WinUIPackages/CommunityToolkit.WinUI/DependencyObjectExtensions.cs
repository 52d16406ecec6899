// Stand-in for CommunityToolkit.WinUI.Extensions (not served here; the check build off Windows
// only): the visual tree's descendants of an element, depth first.
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;

namespace CommunityToolkit.WinUI;

public static class DependencyObjectExtensions
{
    public static IEnumerable<DependencyObject> FindDescendants(this DependencyObject element)
    {
        int count = VisualTreeHelper.GetChildrenCount(element);
        for (int i = 0; i < count; i++)
        {
            DependencyObject child = VisualTreeHelper.GetChild(element, i);
            yield return child;
            foreach (DependencyObject descendant in child.FindDescendants())
            {
                yield return descendant;
            }
        }
    }
}
