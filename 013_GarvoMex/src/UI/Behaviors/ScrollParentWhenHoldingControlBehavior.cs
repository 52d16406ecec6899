/*
 * Lets Ctrl plus mouse wheel over a child element scroll the nearest enclosing ScrollViewer
 * vertically, by hooking PointerWheelChanged while the behavior is attached.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.Xaml.Interactivity;

using GarvoMex.UI.Helpers;

using Windows.System;

namespace GarvoMex.UI.Behaviors;

class ScrollParentWhenHoldingControlBehavior : Behavior<UIElement>
{
    /// <summary>
    /// Scroll to the ScrollViewer (or its containing ScrollViewer) when hold control key and scrolling on its sub element
    /// https://stackoverflow.com/questions/25775586/scroll-parent-scrollviewer-with-child-element/25780118#25780118
    /// </summary>
    public static void OnPointerWheelChanged(object sender, PointerRoutedEventArgs e)
    {
        // Modifiers must equal Control exactly, so Ctrl+Shift plus wheel falls through to default
        // handling.
        if (e.KeyModifiers == VirtualKeyModifiers.Control)
        {
            if (sender is DependencyObject element)
            {
                // Marked handled even when no ScrollViewer is found, so inner controls never see
                // the wheel.
                e.Handled = true;

                ScrollViewer parentScrollViewer = (element as ScrollViewer) ?? VisualTreeHelpers.FindAncestor<ScrollViewer>(element);
                if (parentScrollViewer != null)
                {
                    // one wheel click is typically +/-120
                    int wheelDelta = e.GetCurrentPoint(parentScrollViewer).Properties.MouseWheelDelta;
                    // Shrinks each step by 25 toward zero: a delta of 120 becomes 95, and -120
                    // becomes -95.
                    wheelDelta = (wheelDelta > 0) ? wheelDelta - 25 : wheelDelta + 25;
                    // Subtracting the delta means wheel up (positive) lowers the offset and
                    // scrolls toward the top.
                    parentScrollViewer.ScrollToVerticalOffset(parentScrollViewer.VerticalOffset - wheelDelta);
                }
            }
        }
    }

    protected override void OnAttached()
    {
        base.AssociatedObject.PointerWheelChanged += OnPointerWheelChanged;
    }

    protected override void OnDetaching()
    {
        base.AssociatedObject.PointerWheelChanged -= OnPointerWheelChanged;
    }
}
