/*
 * Code-behind for a XAML user control; it only loads the control's markup.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace GarvoMex.UI.Controls;

public sealed partial class SettingsCardTextBoxEditingDialog : UserControl
{
    public SettingsCardTextBoxEditingDialog()
    {
        // Builds the element tree declared in XAML, so named elements exist afterward.
        InitializeComponent();
    }
}
