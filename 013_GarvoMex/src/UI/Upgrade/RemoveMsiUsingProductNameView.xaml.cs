/*
 * Code-behind for the remove-MSI-by-product-name view that only loads its XAML.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace GarvoMex.UI.Upgrade;

public sealed partial class RemoveMsiUsingProductNameView : UserControl
{
    public RemoveMsiUsingProductNameView()
    {
        InitializeComponent();
    }
}
