/*
 * Hosts the script editor page and passes each navigation into or away from it to the view model's
 * matching command, running that command only when it reports it can execute.
 */
namespace GarvoMex.UI.ScriptEditor;

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;

public sealed partial class ScriptEditorPage : Page
{
    public ScriptEditorPage()
    {
        InitializeComponent();
        // Here, not by x:Bind (set when the page loads): navigation reads it before.
        DataContext = ViewModelLocator.ScriptEditor;
    }
    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        // A null DataContext casts to null, so the check below skips the command instead of
        // throwing.
        var viewModel = (ScriptEditorViewModel)DataContext;
        if (viewModel is not null && viewModel.NavigatedToCommand.CanExecute(null))
        {
            viewModel.NavigatedToCommand.Execute(null);
        }
    }
    protected override void OnNavigatedFrom(NavigationEventArgs e)
    {
        base.OnNavigatedFrom(e);
        var viewModel = (ScriptEditorViewModel)DataContext;
        if (viewModel is not null && viewModel.NavigatedFromCommand.CanExecute(null))
        {
            viewModel.NavigatedFromCommand.Execute(null);
        }
    }
}
