/*
 * Restores a window's last position, size and state, and saves them when it closes. The load
 * action fills the settings from the caller's store; values that are unset (0) or that would put
 * the window off the screen are left to the window's defaults. A minimized window comes back
 * normal, and a maximized one keeps its normal bounds for the next run.
 */
using System;
using System.Windows;

namespace SelraTix.WPF.Commons
{
    public static class WindowStartupPositionManager
    {
        public static WindowStartupPositionSettings Setup(Window window, Action<WindowStartupPositionSettings> load, Action<WindowStartupPositionSettings> save)
        {
            var settings = new WindowStartupPositionSettings();
            load(settings);

            if (settings.WindowWidth > 0 && settings.WindowHeight > 0)
            {
                window.Width = settings.WindowWidth;
                window.Height = settings.WindowHeight;
            }

            if (settings.WindowLeft >= SystemParameters.VirtualScreenLeft
                && settings.WindowTop >= SystemParameters.VirtualScreenTop
                && settings.WindowLeft + Math.Max(settings.WindowWidth, 100) <= SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth
                && settings.WindowTop + Math.Max(settings.WindowHeight, 100) <= SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight
                && (settings.WindowLeft != 0 || settings.WindowTop != 0))
            {
                window.WindowStartupLocation = WindowStartupLocation.Manual;
                window.Left = settings.WindowLeft;
                window.Top = settings.WindowTop;
            }

            window.WindowState = settings.WindowState == WindowState.Minimized ? WindowState.Normal : settings.WindowState;

            window.Closing += (o, e) =>
            {
                var bounds = window.WindowState == WindowState.Normal ? new Rect(window.Left, window.Top, window.ActualWidth, window.ActualHeight) : window.RestoreBounds;
                settings.WindowTop = bounds.Top;
                settings.WindowLeft = bounds.Left;
                settings.WindowHeight = bounds.Height;
                settings.WindowWidth = bounds.Width;
                settings.WindowState = window.WindowState == WindowState.Minimized ? WindowState.Normal : window.WindowState;
                save(settings);
            };

            return settings;
        }
    }
}
