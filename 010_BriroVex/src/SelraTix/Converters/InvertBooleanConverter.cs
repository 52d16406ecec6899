/*
 * Negates a bool in both binding directions.
 */
using System.Globalization;
using System.Windows.Data;

namespace SelraTix.Converters;
public class InvertBooleanConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The cast throws on null or non-bool values, so the bound value must be a bool.
        return !(bool)value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return !(bool)value;
    }
}
