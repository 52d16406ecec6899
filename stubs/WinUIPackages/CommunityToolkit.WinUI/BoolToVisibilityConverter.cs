// Stand-in for CommunityToolkit.WinUI.Converters (not served here; the check build off Windows
// only): true (or "True") gives Visible, anything else Collapsed.
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;

namespace CommunityToolkit.WinUI.Converters;

public class BoolToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language) =>
        value is true || (value is string text && bool.TryParse(text, out bool parsed) && parsed) ? Visibility.Visible : Visibility.Collapsed;

    public object ConvertBack(object value, Type targetType, object parameter, string language) =>
        value is Visibility visibility && visibility == Visibility.Visible;
}
