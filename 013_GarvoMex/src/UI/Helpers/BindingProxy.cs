/*
 * Holds any object in a dependency property, so XAML can reach a data context through a resource
 * reference.
 */
using Microsoft.UI.Xaml;

namespace GarvoMex.UI.Helpers;

public class BindingProxy : DependencyObject
{
    public static readonly DependencyProperty DataProperty =
        DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new PropertyMetadata(null));

    public object Data
    {
        get => GetValue(DataProperty);
        set => SetValue(DataProperty, value);
    }
}
