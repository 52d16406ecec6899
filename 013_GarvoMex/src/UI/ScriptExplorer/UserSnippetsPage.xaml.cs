using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using GarvoMex.Snippets;
using SelraTix.WinUI.Commons.Dialogs;

namespace GarvoMex.UI.ScriptExplorer;

public sealed partial class UserSnippetsPage : Page
{
    public UserSnippetsPage()
    {
        InitializeComponent();
        // Here, not by x:Bind (set when the page loads): navigation reads it before.
        DataContext = ViewModelLocator.UserSnippets;
    }
}
