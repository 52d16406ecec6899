/*
 * Code-behind for an otherwise empty user control; it only loads its markup.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace GarvoMex.UI.Upgrade;

public sealed partial class RemoveMsiUsingProductNameFiltersViewV3 : UserControl
{
    public RemoveMsiUsingProductNameFiltersViewV3()
    {
        InitializeComponent();
    }
}
