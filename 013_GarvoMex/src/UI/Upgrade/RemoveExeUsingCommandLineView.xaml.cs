/*
 * Code-behind for the view of the EXE command-line removal step, which only loads its XAML.
 */
using Microsoft.UI.Xaml.Controls;

namespace GarvoMex.UI.Upgrade;

public sealed partial class RemoveExeUsingCommandLineView
    : UserControl
{

    public RemoveExeUsingCommandLineView()
    {
        InitializeComponent();
    }
}
