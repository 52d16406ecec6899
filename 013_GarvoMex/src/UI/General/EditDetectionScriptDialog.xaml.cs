/*
 * Code-behind for a user control whose only code builds its markup-defined layout in the
 * constructor.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;

namespace GarvoMex.UI.General
{
    public sealed partial class EditDetectionScriptDialog : UserControl
    {
        public EditDetectionScriptDialog()
        {
            // Builds the elements declared in the paired XAML; named elements stay null until this
            // call has run.
            this.InitializeComponent();
        }

    }
}
