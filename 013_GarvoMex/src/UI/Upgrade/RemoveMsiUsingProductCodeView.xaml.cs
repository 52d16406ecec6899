/*
 * Code-behind for the view of the MSI product-code removal step, which only loads its XAML.
 */
using Microsoft.UI.Xaml.Controls;

namespace GarvoMex.UI.Upgrade;

public sealed partial class RemoveMsiUsingProductCodeView
    : UserControl
{

    public RemoveMsiUsingProductCodeView()
    {
        InitializeComponent();
    }
}
