/*
 * Code-behind for the dialog's user control; the constructor only loads the XAML-defined layout,
 * and all filter-editing behaviour lives in the view model bound to it.
 */
using GarvoMex.UI.Upgrade;

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.Windows.ApplicationModel.Resources;

using System.Runtime.InteropServices.WindowsRuntime;

namespace GarvoMex.UI.Upgrade
{
    public sealed partial class RemoveMsiUsingProductNameFilterDialog : UserControl
    {
        public RemoveMsiUsingProductNameFilterDialog()
        {
            InitializeComponent();
        }
    }
}
