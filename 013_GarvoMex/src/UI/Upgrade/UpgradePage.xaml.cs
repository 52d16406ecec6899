/*
 * Code-behind for a page that only loads its XAML.
 */
using Microsoft.UI.Xaml.Controls;

namespace GarvoMex.UI.Upgrade;

public sealed partial class UpgradePage : Page
{
    public UpgradePage()
    {
        InitializeComponent();
    }
}
