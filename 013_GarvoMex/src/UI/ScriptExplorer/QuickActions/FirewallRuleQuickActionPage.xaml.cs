/*
 * Shows a page whose data context is the object passed in by navigation, and hands mouse-wheel
 * events to a shared scroll behavior.
 */
using GarvoMex.UI.Behaviors;
using GarvoMex.UI.Commands;
using SelraTix.WinUI.Commons.Dialogs;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Navigation;

namespace GarvoMex.UI.ScriptExplorer.QuickActions;

public sealed partial class FirewallRuleQuickActionPage : Page
{
    public FirewallRuleQuickActionPage()
    {
        this.InitializeComponent();
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        // Markup bindings resolve against whatever object the caller supplied when navigating
        // here.
        base.DataContext = e.Parameter;
    }

    private void OnPointerWheelChanged(object sender, PointerRoutedEventArgs e)
    {
        ScrollParentWhenHoldingControlBehavior.OnPointerWheelChanged(sender, e);
    }
}
