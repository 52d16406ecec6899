/*
 * Maps a bool binding value to one of two settable Visibility values, and maps back by checking
 * whether the incoming Visibility equals the True value.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SelraTix.Converters;

public class BooleanToVisibilityConverter : IValueConverter
{
    public Visibility True { get; set; }
    public Visibility False { get; set; }

    public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Null or non-bool input yields the False value.
        return value is bool isTrue && isTrue ? True : False;
    }

    public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is Visibility visibility && visibility == True;
    }
}
