/*
 * Routes navigation away from this page through the view model's Templates commands, passing each
 * the menu id of the destination page.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using GarvoMex.UI.MainMenu;

namespace GarvoMex.UI.Templates;

public sealed partial class TemplatePage : Page
{
    public TemplatePage()
    {
        InitializeComponent();
    }

    protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
    {
        MainMenuPageItemId targetPageId = MainMenuPage.PageTypeToPageId(e.SourcePageType);
        // DataContext may be unset, hence the null check; a context of another type would make
        // this cast throw.
        TemplateViewModel viewModel = (TemplateViewModel)DataContext;

        if (viewModel != null && viewModel.Templates.NavigatingFromCommand.CanExecute(targetPageId))
        {
            // Cancelling first hands the decision to the command, so this page stays put unless
            // navigation is started again.
            e.Cancel = true;
            viewModel.Templates.NavigatingFromCommand.Execute(targetPageId);
        }
    }

    protected override void OnNavigatedFrom(NavigationEventArgs e)
    {
        MainMenuPageItemId targetPageId = MainMenuPage.PageTypeToPageId(e.SourcePageType);
        TemplateViewModel viewModel = (TemplateViewModel)DataContext;

        if (viewModel != null && viewModel.Templates.NavigatedFromCommand.CanExecute(targetPageId))
        {
            viewModel.Templates.NavigatedFromCommand.Execute(targetPageId);
        }
    }
}
