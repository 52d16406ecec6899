using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;

namespace SelraTix.WinUI.Commons;

public static class DependencyObjectExtensions
{
    /// <summary>
    /// The nearest ancestor in the visual tree of type T (that matches the predicate), or null.
    /// </summary>
    public static T FindAncestor<T>(this DependencyObject element, Func<T, bool> predicate = null) where T : DependencyObject
    {
        for (var parent = VisualTreeHelper.GetParent(element); parent != null; parent = VisualTreeHelper.GetParent(parent))
        {
            if (parent is T match && (predicate == null || predicate(match)))
            {
                return match;
            }
        }

        return null;
    }
}
