/*
 * Shows an element only when the bound value equals the binding's converter parameter; other
 * values and null collapse it, and converting back throws.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;

namespace GarvoMex.UI.General
{
    internal class DetectionMethodVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // The null check has to come first because Equals is called on the value itself.
            if (value == null || !value.Equals(parameter))
                return Visibility.Collapsed;
            else
                return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
