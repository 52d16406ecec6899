using CommunityToolkit.Mvvm.DependencyInjection;
using GarvoMex.UI.Behaviors;
using GarvoMex.UI.PowerShell;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Markup;
using Dependencies = CommunityToolkit.Mvvm.DependencyInjection.Ioc;

namespace GarvoMex.UI.MainActions;

public sealed partial class MainActionView : UserControl
{
    public MainActionView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Gets or sets the expander header first part. i.e: preinstall.
    /// </summary>
    public string? Header { get; set; }

    /// <summary>
    /// Gets or sets the expander header second part. i.e: empty string at 1st render.
    /// </summary>
    public string? Description { get; set; }

    /// <summary>
    /// Gets or sets the expander header icon.
    /// </summary>
    public IconElement? HeaderIcon { get; set; }

    internal BaseMainActionViewModel? ViewModel => DataContext as BaseMainActionViewModel;

    private void ScriptEditor_PointerWheelChanged(object sender, PointerRoutedEventArgs e)
    {
        ScrollParentWhenHoldingControlBehavior.OnPointerWheelChanged(sender, e);
    }

    private void Expander_Loaded(object sender, RoutedEventArgs e)
    {
        var expander = (Expander)sender;

        if (ViewModel == null)
        {
            return;
        }

        if (expander.IsEnabled && !ViewModel.IsEditable)
        {
            expander.IsExpanded = false;
        }
        else if (!expander.IsEnabled && ViewModel.IsEditable)
        {
            expander.IsExpanded = true;
        }

        expander.IsEnabled = ViewModel.IsEditable;
    }
}
