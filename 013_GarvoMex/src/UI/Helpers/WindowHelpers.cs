/*
 * Links XAML content to the native AppWindow title bar. It keeps the window title in sync with a
 * TextBlock and takes the icon path from an Image's bitmap. It marks chosen title-bar elements as
 * passthrough regions so they get clicks instead of dragging the window, and recomputes them when
 * the bar resizes or changes visibility. It also sets fixed caption-button colors.
 */
using System;
using System.Linq;

using Microsoft.UI;
using Microsoft.UI.Input;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;

using Windows.Foundation;
using Windows.Graphics;

namespace GarvoMex.UI.Helpers;

internal static class WindowHelpers
{
    /// <summary>
    /// Sets the title and icon of the AppWindow from TextBlock and Image
    /// </summary>
    public static void SetWindowTitleAndIcon(AppWindow window, TextBlock windowTitleSource, Image windowIconSource)
    {
        window.Title = windowTitleSource.Text;
        // The title is assigned once up front and again on every later Text change, so the window
        // caption follows bindings to the TextBlock.
        windowTitleSource.RegisterPropertyChangedCallback(TextBlock.TextProperty, (DependencyObject sender, DependencyProperty dp) =>
        {
            window.Title = windowTitleSource.Text;
        });

        if (windowIconSource.Source is BitmapImage bitmapImage)
        {
            window.SetIcon(bitmapImage.UriSource.AbsolutePath.TrimStart('/'));
        }
    }

    public static void ConfigureClickableTitleBarElements(WindowId windowId, FrameworkElement titleBar, params FrameworkElement[] clickableElementsInTitleBar)
    {
        titleBar.SizeChanged += (object s, SizeChangedEventArgs e) => ShowClickableTitleBar(windowId, clickableElementsInTitleBar);
        titleBar.RegisterPropertyChangedCallback(UIElement.VisibilityProperty, (DependencyObject sender, DependencyProperty dp) =>
        {
            if (titleBar.Visibility == Visibility.Collapsed)
            {
                // Collapsing the title bar removes all passthrough rectangles, so no stale regions
                // stay clickable where the bar was.
                HideClickableTitleBar(windowId);
            }
            else
            {
                ShowClickableTitleBar(windowId, clickableElementsInTitleBar);
            }
        });
    }

    public static void ApplyTitleBarActionButtonBackgroundCorrection(AppWindow window)
    {
        window.TitleBar.ButtonForegroundColor = (Windows.UI.Color)Microsoft.UI.Xaml.Markup.XamlBindingHelper.ConvertValue(typeof(Windows.UI.Color), "#FFFFFF");
        window.TitleBar.ButtonHoverForegroundColor = (Windows.UI.Color)Microsoft.UI.Xaml.Markup.XamlBindingHelper.ConvertValue(typeof(Windows.UI.Color), "#FFFFFF");
        window.TitleBar.ButtonPressedForegroundColor = (Windows.UI.Color)Microsoft.UI.Xaml.Markup.XamlBindingHelper.ConvertValue(typeof(Windows.UI.Color), "#CFCFCF");
        window.TitleBar.ButtonInactiveForegroundColor = (Windows.UI.Color)Microsoft.UI.Xaml.Markup.XamlBindingHelper.ConvertValue(typeof(Windows.UI.Color), "#717171");
        // Colors use #AARRGGBB; the button background is fully transparent white, and hover and
        // pressed add only a faint white overlay.
        window.TitleBar.ButtonBackgroundColor = (Windows.UI.Color)Microsoft.UI.Xaml.Markup.XamlBindingHelper.ConvertValue(typeof(Windows.UI.Color), "#00FFFFFF");
        window.TitleBar.ButtonHoverBackgroundColor = (Windows.UI.Color)Microsoft.UI.Xaml.Markup.XamlBindingHelper.ConvertValue(typeof(Windows.UI.Color), "#0FFFFFFF");
        window.TitleBar.ButtonPressedBackgroundColor = (Windows.UI.Color)Microsoft.UI.Xaml.Markup.XamlBindingHelper.ConvertValue(typeof(Windows.UI.Color), "#0AFFFFFF");
    }

    private static void ShowClickableTitleBar(WindowId windowId, params FrameworkElement[] clickableElements)
    {
        RectInt32[] clickableRects = clickableElements.Select(element => CalculateClickableRectInt32(element)).ToArray();
        // SetRegionRects replaces the whole passthrough set for the window, so the array must hold
        // every clickable element, not only ones that changed.
        InputNonClientPointerSource.GetForWindowId(windowId).SetRegionRects(NonClientRegionKind.Passthrough, clickableRects);
    }

    private static void HideClickableTitleBar(WindowId windowId)
    {
        InputNonClientPointerSource.GetForWindowId(windowId).ClearRegionRects(NonClientRegionKind.Passthrough);
    }

    private static RectInt32 CalculateClickableRectInt32(FrameworkElement frameworkElement)
    {
        // Transforming to the null visual gives the element's bounds relative to the window
        // content in device-independent units.
        Rect transformedRect = frameworkElement.TransformToVisual(null).TransformBounds(new(0, 0, frameworkElement.ActualWidth, frameworkElement.ActualHeight));
        double rasterizationScale = frameworkElement.XamlRoot.RasterizationScale;

        // Scaling converts to physical pixels; at scale 1.5 an element at X 101 with width 40
        // becomes X 151.5, rounded to 152, and width 60.
        return new RectInt32(
            (int)Math.Round(transformedRect.X * rasterizationScale),
            (int)Math.Round(transformedRect.Y * rasterizationScale),
            (int)Math.Round(transformedRect.Width * rasterizationScale),
            (int)Math.Round(transformedRect.Height * rasterizationScale));
    }
}
