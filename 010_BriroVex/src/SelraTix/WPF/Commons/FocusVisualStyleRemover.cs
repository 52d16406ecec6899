/*
 * Removes the dashed focus rectangle from every element of the application: each element drops
 * its FocusVisualStyle when it gets focus.
 */
using System.Windows;

namespace SelraTix.WPF.Commons
{
    public static class FocusVisualStyleRemover
    {
        private static bool _registered;

        public static void Execute()
        {
            if (!_registered)
            {
                _registered = true;
                EventManager.RegisterClassHandler(typeof(FrameworkElement), UIElement.GotFocusEvent,
                    new RoutedEventHandler((sender, e) => ((FrameworkElement)sender).FocusVisualStyle = null), true);
            }
        }
    }
}
