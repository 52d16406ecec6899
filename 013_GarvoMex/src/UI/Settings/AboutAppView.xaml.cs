/*
 * Code-behind for the about view; it only loads its XAML content.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace GarvoMex.UI.Settings;

public partial class AboutAppView : UserControl
{
    public AboutAppView()
    {
        this.InitializeComponent();
    }
}
