/*
 * Gives a string change notification, and on load raises the vertical cache length of each
 * ItemsRepeater inside the page.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.WinUI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System.Linq;


namespace GarvoMex.UI.PreActions;

internal partial class ObservableValue : ObservableObject
{
    [ObservableProperty]
    private string _value;
}

public sealed partial class PreActionsPage : Page
{
    public PreActionsPage()
    {
        InitializeComponent();

        // Runs on Loaded because the visual tree, and so any ItemsRepeater, can only be searched
        // once the page is loaded.
        Loaded += PreActionsPage_Loaded;
    }

    private void PreActionsPage_Loaded(object sender, RoutedEventArgs e)
    {
        var itemRepeaters = this
            .FindDescendants()
            .OfType<ItemsRepeater>();

        foreach (var itemRepeater in itemRepeaters)
        {
            // The length is measured in viewport heights, so more items stay realized off screen
            // while scrolling.
            itemRepeater.VerticalCacheLength = 20;
        }
    }
}
