/*
 * Page used as the license activation dialog; once it is loaded, keyboard focus moves to the email
 * box so typing can start at once.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;

namespace GarvoMex.UI.Settings;

public partial class ActivateLicenseDialog : Page
{
    public ActivateLicenseDialog()
    {
        this.InitializeComponent();
        // Focus is set on Loaded, because an element must be in the visual tree before it can take
        // focus.
        this.Loaded += ActivateLicenseDialog_Loaded;
    }

    private void ActivateLicenseDialog_Loaded(object sender, RoutedEventArgs e)
    {
        EmailTextBox.Focus(FocusState.Keyboard);
    }
}
