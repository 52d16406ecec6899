/*
 * Turns an AllowDefer value into a Visibility, so bound content shows only when deferral is set to
 * something other than None.
 */
using SelraTix.Package;
using Microsoft.UI.Xaml;

namespace GarvoMex.UI.PreActions;

/// <summary>
/// Converter that checks if the Action is set to any value(s)
/// </summary>
class AllowDeferVisibilityConverter : Microsoft.UI.Xaml.Data.IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        // Null and any value that is not an AllowDefer fall through to Collapsed, as does None.
        if (value is AllowDefer allowDefer && allowDefer is not AllowDefer.None)
        {
            return Visibility.Visible;
        }

        return Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        // One-way only: a two-way binding that writes back would throw here.
        throw new NotSupportedException();
    }
}
