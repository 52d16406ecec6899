/*
 * Displays the registry-key quick action, using the view model passed as the navigation parameter
 * as its DataContext and passing wheel events to a shared scrolling behavior.
 */
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Navigation;
using GarvoMex.UI.Behaviors;


namespace GarvoMex.UI.ScriptExplorer.QuickActions;


public sealed partial class SetADTRegistryKeyQuickActionPage : Page
{
    public SetADTRegistryKeyQuickActionPage()
    {
        InitializeComponent();
    }


    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        // Without this assignment, the page's bindings would have no source object.
        DataContext = e.Parameter;
    }


    private void OnPointerWheelChanged(object sender, PointerRoutedEventArgs e)
    {
        ScrollParentWhenHoldingControlBehavior.OnPointerWheelChanged(sender, e);
    }
}
