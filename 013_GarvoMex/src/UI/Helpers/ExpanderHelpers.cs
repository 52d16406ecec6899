/*
 * Attached FillGrid property that makes an Expander's grid row take the remaining space while
 * expanded and shrink to its content when collapsed. Setting it to true subscribes to the
 * expander's Expanding and Collapsed events, and setting it to false unsubscribes them. Both
 * handlers recompute the row height. The expander need not sit directly in a Grid: otherwise the
 * row of its ancestor whose parent is the Grid found by FindAncestor gets resized.
 */
using SelraTix.WinUI.Commons;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

namespace GarvoMex.UI.Helpers;

public static class ExpanderHelpers
{
    public static readonly DependencyProperty FillGridProperty =
        DependencyProperty.RegisterAttached("FillGrid",
            typeof(bool),
            typeof(ExpanderHelpers),
            new PropertyMetadata(false, OnFillGridPropertyChanged));

    public static bool GetFillGrid(DependencyObject d) => (bool)d.GetValue(FillGridProperty);
    public static void SetFillGrid(DependencyObject d, bool value) => d.SetValue(FillGridProperty, value);

    private static void OnFillGridPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Attaching the property to anything other than an Expander throws, so it is only valid on
        // Expander elements.
        if (d is not Expander expander)
        {
            throw new ArgumentException("not expander");
        }

        if ((bool)e.NewValue)
        {
            expander.Expanding += Expander_Expanding;
            expander.Collapsed += Expander_Collapsed;
        }
        else
        {
            expander.Expanding -= Expander_Expanding;
            expander.Collapsed -= Expander_Collapsed;
        }
    }

    private static void Expander_Expanding(Expander sender, ExpanderExpandingEventArgs args)
    {
        ModifyRowHeight(sender);
    }

    private static void Expander_Collapsed(Expander sender, ExpanderCollapsedEventArgs args)
    {
        ModifyRowHeight(sender);
    }

    private static void ModifyRowHeight(Expander expander)
    {
        // Events raised before the control is loaded are ignored, so no row is resized while the
        // tree is still being built.
        if (!expander.IsLoaded)
        {
            return;
        }

        if (VisualTreeHelper.GetParent(expander) is not Grid hostGrid)
        {
            hostGrid = expander.FindAncestor<Grid>() ?? throw new ArgumentException("not in grid");

            // Walks up to the ancestor whose direct parent is the host grid, because only that
            // element carries the Grid.Row value.
            if (expander.FindAncestor<FrameworkElement>(element => VisualTreeHelper.GetParent(element) == hostGrid) is { } element)
            {
                var row = Grid.GetRow(element);

                // A row index outside the defined rows is skipped rather than throwing; for
                // example, a grid with no RowDefinitions has no row 0 to change.
                if (row < hostGrid.RowDefinitions.Count)
                {
                    // Expanded gives a height of 1* so the row shares the leftover space, and
                    // collapsed returns it to Auto.
                    hostGrid.RowDefinitions[row].Height = expander.IsExpanded ? new GridLength(1, GridUnitType.Star) : GridLength.Auto;
                }
            }
        }
        else
        {
            var row = Grid.GetRow(expander);

            if (row < hostGrid.RowDefinitions.Count)
            {
                hostGrid.RowDefinitions[row].Height = expander.IsExpanded ? new GridLength(1, GridUnitType.Star) : GridLength.Auto;
            }
        }
    }
}
