/*
 * Code-behind for a dialog control that only loads its XAML-defined content when constructed.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Markup;

namespace GarvoMex.UI.Help;

public sealed partial class ProFeatureDialog : UserControl
{
    public ProFeatureDialog()
    {
        InitializeComponent();
    }
}
