// Moves the script explorer's quick actions tab between the list of quick actions (QuickActionsPage)
// and one quick action's page; the page takes the view model as its navigation parameter.
// QuickActionsPage hands over the frame it is shown in when it loads.
using GarvoMex.UI.ScriptExplorer.QuickActions;
using Microsoft.UI.Xaml.Controls;

namespace GarvoMex.UI.Navigation;

internal class QuickActionsNavigationService : INavigationService
{
    private static readonly Dictionary<Type, Type> Pages = new()
    {
        { typeof(QuickActionsPageViewModel), typeof(QuickActionsPage) },
        { typeof(SetADTRegistryKeyQuickActionViewModel), typeof(SetADTRegistryKeyQuickActionPage) },
        { typeof(FirewallRuleQuickActionViewModel), typeof(FirewallRuleQuickActionPage) },
    };

    public Frame? Frame { get; set; }

    public void Navigate(object viewModel)
    {
        Frame?.Navigate(Pages[viewModel.GetType()], viewModel);
    }
}
