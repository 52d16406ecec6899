/*
 * Code-behind of the accent colour dialog; it only loads its XAML content.
 */
using Microsoft.UI.Xaml.Controls;

namespace GarvoMex.UI.Config;

public sealed partial class PickColorDialog : UserControl
{
    public PickColorDialog()
    {
        InitializeComponent();
    }
}
