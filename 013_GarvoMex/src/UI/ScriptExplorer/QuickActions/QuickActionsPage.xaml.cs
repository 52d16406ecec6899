/*
 * Lists the quick actions and, on each navigation to it, gives its frame to the keyed
 * quick-actions navigation service, so a picked action opens there.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using GarvoMex.UI.Navigation;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;

namespace GarvoMex.UI.ScriptExplorer.QuickActions;

public sealed partial class QuickActionsPage : Page
{
    public QuickActionsPage()
    {
        InitializeComponent();
        DataContext = Ioc.Default.GetRequiredService<QuickActionsPageViewModel>();
    }

    /// <summary>
    /// Frame is still null in the constructor.
    /// </summary>
    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        ((QuickActionsNavigationService)Ioc.Default.GetRequiredKeyedService<INavigationService>("QuickActionsNavigationService")).Frame = Frame;
    }
}
