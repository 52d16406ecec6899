/*
 * Restores a window's saved size, position, display and maximized state from settings, and saves
 * them again when the window closes. Setup picks the saved display or the primary one, shrinks
 * dimensions that exceed the work area, and pulls the window back onto the work area. It then
 * applies the rectangle and the state. Each step edits settings in place, in that order, so later
 * steps see the corrected values. The Closing handler records the final state and, unless the
 * window is minimized, its size, position and display, then calls Save.
 */
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;

namespace GarvoMex.UI;

internal static class WindowStartupPositionManager
{
    public static void Setup(Window window, IWindowStartupPositionSettings settings)
    {
        var displayArea = GetDisplayArea(settings);

        SizeToFit(displayArea, settings);

        MoveIntoView(displayArea, settings);

        SetupWindow(window, displayArea, settings);
    }

    private static void SizeToFit(DisplayArea displayArea, IWindowStartupPositionSettings settings)
    {
        int workingAreaHeight = displayArea.WorkArea.Height;

        // A null saved size compares false and stays null. Example: a work area 1040 high and a
        // saved height of 1200 give 940; a height equal to the work area is kept.
        if (settings.WindowHeight > workingAreaHeight)
        {
            settings.WindowHeight = workingAreaHeight - 100;
        }

        int workingAreaWidth = displayArea.WorkArea.Width;

        if (settings.WindowWidth > workingAreaWidth)
        {
            settings.WindowWidth = workingAreaWidth - 100;
        }
    }

    private static void MoveIntoView(DisplayArea displayArea, IWindowStartupPositionSettings settings)
    {
        int workingAreaWidth = displayArea.WorkArea.Width;
        int workingAreaHeight = displayArea.WorkArea.Height;
        int workingAreaX = displayArea.WorkArea.X;
        int workingAreaY = displayArea.WorkArea.Y;

        // Nulls carry through this arithmetic and make the comparisons false, so missing values
        // are not moved.
        var halfHeight = settings.WindowHeight / 2;
        var middleWindowTop = settings.WindowTop + halfHeight;
        var workingAreaBottom = workingAreaHeight + workingAreaY;

        // Moves only when more than half the window lies below the bottom edge. Example: work area
        // Y 0, height 1040, window top 1000, height 400 gives a middle of 1200, so top becomes
        // 640.
        if (middleWindowTop > workingAreaBottom)
        {
            settings.WindowTop = workingAreaHeight + workingAreaY - settings.WindowHeight;
        }

        var halfWidth = settings.WindowWidth / 2;
        var middleWindowLeft = settings.WindowLeft + halfWidth;
        var workingAreaRight = workingAreaWidth + workingAreaX;

        if (middleWindowLeft > workingAreaRight)
        {
            settings.WindowLeft = workingAreaWidth + workingAreaX - settings.WindowWidth;
        }

        // The top and left clamps run last, so a window pushed up or left past the origin is
        // pinned to the work area's top-left.
        if (settings.WindowTop < workingAreaY)
        {
            settings.WindowTop = workingAreaY;
        }

        if (settings.WindowLeft < workingAreaX)
        {
            settings.WindowLeft = workingAreaX;
        }
    }

    private static void SetupWindow(Window window, DisplayArea displayArea, IWindowStartupPositionSettings settings)
    {
        var appWindow = window.AppWindow;

        // With all four values known, the saved rectangle is applied exactly.
        if (settings.WindowHeight is not null &&
            settings.WindowWidth is not null &&
            settings.WindowTop is not null &&
            settings.WindowLeft is not null)
        {
            appWindow.MoveAndResize(
                new Windows.Graphics.RectInt32(
                    settings.WindowLeft.Value,
                    settings.WindowTop.Value,
                    settings.WindowWidth.Value,
                    settings.WindowHeight.Value));
        }
        else if (settings.WindowHeight != null && settings.WindowWidth != null)
        {
            // With only the size known, the window is centred. Example: work area X 0, width 1920
            // and window width 1200 give x = 360. With no size, the window keeps its default
            // placement.
            var workAreaWidth = displayArea.WorkArea.Width;
            var workAreaHeight = displayArea.WorkArea.Height;

            int x = displayArea.WorkArea.X + (workAreaWidth - settings.WindowWidth.Value) / 2;
            int y = displayArea.WorkArea.Y + (workAreaHeight - settings.WindowHeight.Value) / 2;

            appWindow.MoveAndResize(
                new Windows.Graphics.RectInt32(
                    x,
                    y,
                    settings.WindowWidth.Value,
                    settings.WindowHeight.Value));
        }

        // Maximizing happens after the bounds are set, so the saved rectangle is the one in place
        // when the window is maximized.
        if (settings.WindowState == WindowState.Maximized)
        {
            if (appWindow.Presenter is OverlappedPresenter presenter)
            {
                presenter.Maximize();
            }
        }

        // The handler's appWindow parameter is the sender and shadows the outer variable.
        appWindow.Closing += (appWindow, args) =>
        {
            if (appWindow.Presenter is OverlappedPresenter presenter)
            {
                settings.WindowState = presenter.State switch
                {
                    OverlappedPresenterState.Maximized => WindowState.Maximized,
                    OverlappedPresenterState.Minimized => WindowState.Minimized,
                    _ => WindowState.Restored
                };
            }

            // When minimized, the handler returns before Save, so the stored size, position and
            // display stay as they were; only WindowState has changed on the settings object.
            if (settings.WindowState == WindowState.Minimized)
            {
                return;
            }

            // For a maximized window this records its maximized size and position.
            settings.WindowHeight = appWindow.Size.Height;
            settings.WindowWidth = appWindow.Size.Width;

            settings.WindowTop = appWindow.Position.Y;
            settings.WindowLeft = appWindow.Position.X;
            // The Nearest fallback yields a display even when the window lies off every screen.
            settings.DisplayId = DisplayArea.GetFromWindowId(appWindow.Id, DisplayAreaFallback.Nearest).DisplayId.Value;

            settings.Save();
        };
    }

    private static DisplayArea GetDisplayArea(IWindowStartupPositionSettings settings)
    {
        DisplayArea displayArea;
        if (settings.DisplayId != null)
        {
            try
            {
                displayArea = DisplayArea.GetFromDisplayId(new Microsoft.UI.DisplayId(settings.DisplayId.Value));

                // A null lookup, or any exception from it, falls back to the primary display.
                displayArea ??= DisplayArea.Primary;
            }
            catch
            {
                displayArea = DisplayArea.Primary;
            }
        }
        else
        {
            displayArea = DisplayArea.Primary;
        }

        return displayArea;
    }
}
