/*
 * Code-behind for a XAML user control that only loads its markup on construction.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace GarvoMex.UI.Upgrade;

public sealed partial class RemoveMsiUsingProductNameFiltersView : UserControl
{
    public RemoveMsiUsingProductNameFiltersView()
    {
        InitializeComponent();
    }
}
