/*
 * Code-behind for a dialog control whose ViewModel is its DataContext cast to
 * RegistryKeyDetectionMethodViewModel, or null for any other type.
 */
using SelraTix.WinUI.Commons.Dialogs;
using Microsoft.UI.Xaml.Controls;

namespace GarvoMex.UI.Settings;

public sealed partial class EditRegistryKeyDetectionMethodDialog : UserControl
{
    public EditRegistryKeyDetectionMethodDialog()
    {
        InitializeComponent();
    }

    internal RegistryKeyDetectionMethodViewModel ViewModel => DataContext as RegistryKeyDetectionMethodViewModel;
}
