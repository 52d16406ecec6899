/*
 * Code-behind for the digital signature page; it only loads its XAML.
 */
using Microsoft.UI.Xaml.Controls;

namespace GarvoMex.UI.DigitalSignature;

public sealed partial class DigitalSignaturePage : Page
{
    public DigitalSignaturePage()
    {
        InitializeComponent();
    }
}
