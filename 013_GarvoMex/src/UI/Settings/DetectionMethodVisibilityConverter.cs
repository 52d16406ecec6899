/*
 * Shows an element only when the bound value equals the converter parameter, so each detection
 * method's panel appears for its own value; null collapses and converting back throws.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;

namespace GarvoMex.UI.Settings;

internal class DetectionMethodVisibilityConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, string language)
    {
        if (value == null)
        {
            return Visibility.Collapsed;
        }

        return value.Equals(parameter) ? Visibility.Visible : Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        throw new NotImplementedException();
    }
}
