using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using SelraTix.WinUI.Commons.Dialogs;

namespace GarvoMex.UI.ScriptExplorer;

public sealed partial class BuiltInSnippetsPage : Page
{
    public BuiltInSnippetsPage()
    {
        InitializeComponent();
        // Here, not by x:Bind (set when the page loads): navigation reads it before.
        DataContext = ViewModelLocator.BuiltInSnippets;
    }
}
