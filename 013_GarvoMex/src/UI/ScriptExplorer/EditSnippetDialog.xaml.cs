/*
 * Code-behind for the edit-snippet view; it only loads its XAML.
 */
using Microsoft.UI.Xaml.Controls;

namespace GarvoMex.UI.ScriptExplorer;

public sealed partial class EditSnippetDialog : UserControl
{
    public EditSnippetDialog()
    {
        InitializeComponent();
    }
}
