/*
 * Shows the upgrade action being added or edited (UpgradeViewModel.SelectedAction) with the view of
 * its kind, and asks the upgrade view model before leaving with unsaved changes, as TemplatePage does.
 */
using System.ComponentModel;
using GarvoMex.UI.MainMenu;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;

namespace GarvoMex.UI.Upgrade;

public sealed partial class UpgradeActionPage : Page
{
    public UpgradeActionPage()
    {
        InitializeComponent();
        // Shows the action and subscribes on each load; Unloaded removes the handler, so a page no
        // longer in the tree stops rebuilding while a reload subscribes again.
        Loaded += (_, _) =>
        {
            ShowSelectedAction();
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
        };
        Unloaded += (_, _) => ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
    }

    private UpgradeViewModel ViewModel => (UpgradeViewModel)DataContext;

    private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only a change of the selected action rebuilds the views, e.g. after Edit swaps in its
        // accepted copy.
        if (e.PropertyName == nameof(UpgradeViewModel.SelectedAction))
        {
            ShowSelectedAction();
        }
    }

    /// <summary>
    /// Rebuilds from scratch each time: the V3 name action gets its general view plus one filter
    /// view each for included and excluded applications, the V4 one gets its general view plus one
    /// filter view, and an unknown kind shows nothing.
    /// </summary>
    private void ShowSelectedAction()
    {
        ActionHost.Children.Clear();
        BaseUpgradeActionViewModel action = ViewModel.SelectedAction;
        FrameworkElement[] views = action switch
        {
            RemoveMsiUsingProductCodeViewModel => [new RemoveMsiUsingProductCodeView()],
            RemoveExeUsingCommandLineViewModel => [new RemoveExeUsingCommandLineView()],
            RemoveMsiUsingProductNameViewModelV3 v3 =>
            [
                new RemoveMsiUsingProductNameView(),
                new RemoveMsiUsingProductNameFiltersViewV3 { DataContext = v3.IncludedApplications },
                new RemoveMsiUsingProductNameFiltersViewV3 { DataContext = v3.ExcludedApplications },
            ],
            RemoveMsiUsingProductNameViewModelV4 v4 =>
            [
                new RemoveMsiUsingProductNameView(),
                new RemoveMsiUsingProductNameFiltersViewV4 { DataContext = v4.Filters },
            ],
            _ => [],
        };
        foreach (FrameworkElement view in views)
        {
            // The ??= keeps the filter views bound to their child view models, while every other
            // view gets the action itself.
            view.DataContext ??= action;
            ActionHost.Children.Add(view);
        }
    }

    protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
    {
        MainMenuPageItemId navigatingTo = MainMenuPage.PageTypeToPageId(e.SourcePageType);
        // When the command can run for the target page, navigation is cancelled and the command
        // decides what happens; otherwise the page is left normally.
        if (ViewModel.NavigatingFromCommand.CanExecute(navigatingTo))
        {
            e.Cancel = true;
            ViewModel.NavigatingFromCommand.Execute(navigatingTo);
        }
    }

    protected override void OnNavigatedFrom(NavigationEventArgs e)
    {
        // Runs after the page has been left, once a navigation is no longer cancelled.
        ViewModel.NavigatedFromCommand.Execute(null);
    }
}
