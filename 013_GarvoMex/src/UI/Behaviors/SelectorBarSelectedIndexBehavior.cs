/*
 * Keeps a SelectorBar's selected item in sync with an integer SelectedIndex in both directions.
 * Changes to the property select the item at that index, the bound value is applied again on
 * Loaded, and user selections write the item's index back to the property.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.Xaml.Interactivity;

namespace GarvoMex.UI.Behaviors;

/// <summary>
/// Allows set/bind the SelectedIndex for a <see cref="SelectorBar"/> control.
/// </summary>
class SelectorBarSelectedIndexBehavior : Behavior<SelectorBar>
{
    /// <summary>
    /// Gets or sets the SelectedIndex value of the <see cref="SelectorBar"/>.
    /// </summary>
    public int SelectedIndex
    {
        get => (int)GetValue(SelectedIndexProperty);
        set => SetValue(SelectedIndexProperty, value);
    }

    /// <summary>
    /// This <see cref="DependencyProperty"/> described the SelectedIndex property.
    /// </summary>
    public static readonly DependencyProperty SelectedIndexProperty =
        DependencyProperty.RegisterAttached("SelectedIndex", typeof(int), typeof(SelectorBarSelectedIndexBehavior), new PropertyMetadata(0, DependencyProperty_SelectedIndexChanged));

    /// <inheritdoc />
    protected override void OnAttached()
    {
        AssociatedObject.Loaded += AssociatedObject_Loaded;
    }

    private static void DependencyProperty_SelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        SelectorBarSelectedIndexBehavior behavior = (SelectorBarSelectedIndexBehavior)d;
        // Values set before the behavior is attached are skipped here and applied later by the
        // Loaded handler.
        if (behavior.AssociatedObject == null)
            return;

        SelectorBar selectorBar = behavior.AssociatedObject;
        // ElementAtOrDefault gives null for an index outside the items, such as -1, which clears
        // the selection.
        selectorBar.SelectedItem = selectorBar.Items.ElementAtOrDefault((int)e.NewValue);
    }

    private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
    {
        int indexFromBinding = (int)GetValue(SelectedIndexProperty);

        AssociatedObject.SelectedItem = AssociatedObject.Items.ElementAtOrDefault(indexFromBinding);

        // Removing first keeps a single subscription when Loaded fires more than once.
        AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
        AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;
    }

    private void AssociatedObject_SelectionChanged(SelectorBar sender, SelectorBarSelectionChangedEventArgs args)
    {
        // With no selected item IndexOf returns -1, which flows back through the property
        // callback.
        SelectedIndex = sender.Items.IndexOf(sender.SelectedItem);
    }

    /// <inheritdoc />
    protected override void OnDetaching()
    {
        AssociatedObject.Loaded -= AssociatedObject_Loaded;
        AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
    }
}
