/*
 * Hides an element when the bound value is null, empty or whitespace and shows it otherwise; the
 * binding is one-way only.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;
using System;
using System.CodeDom.Compiler;
using WinRT;
namespace GarvoMex.UI.Converters;

#nullable enable

internal class EmptyOrNullStringToVisibilityConverter : IValueConverter
{
    public object Convert(
        object value,
        global::System.Type targetType,
        object parameter,
        string language
    )
    {
        // The value's ToString is tested, so non-string values count by their text; a value of
        // null gives Collapsed.
        return string.IsNullOrWhiteSpace(value?.ToString()) ? Visibility.Collapsed : Visibility.Visible;
    }

    public object ConvertBack(
        object value,
        global::System.Type targetType,
        object parameter,
        string language
    )
    {
        throw new NotSupportedException();
    }
}
