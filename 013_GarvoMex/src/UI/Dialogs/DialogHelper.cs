/*
 * Declares attached properties that let any DependencyObject carry dialog settings: a title, a
 * width and height, primary and close button texts and commands, and two flags. Each property is
 * registered with DialogHelper as owner and paired with a static Get/Set accessor that reads or
 * writes the value on the given element. Nothing here acts on the values, so their effect depends
 * on whatever code reads them.
 */
using System.Windows.Input;

using Microsoft.UI.Xaml;

namespace GarvoMex.UI.Dialogs;

/// <summary>
/// Holds no instance state; every member is static, so the class serves only as the owner type of
/// the registrations.
/// </summary>
public class DialogHelper
{
    /// <summary>
    /// Metadata of null gives no default beyond the type's own, so an unset Title, button text or
    /// command reads back as null.
    /// </summary>
    public static readonly DependencyProperty TitleProperty =
        DependencyProperty.RegisterAttached("Title", typeof(string), typeof(DialogHelper), null);

    /// <summary>
    /// Width and Height default to double.NaN rather than 0, which lets a reader tell an unset size
    /// from an explicit zero; a check must use double.IsNaN, since NaN never equals itself.
    /// </summary>
    public static readonly DependencyProperty WidthProperty =
        DependencyProperty.RegisterAttached("Width", typeof(double), typeof(DialogHelper), new(double.NaN));

    public static readonly DependencyProperty HeightProperty =
        DependencyProperty.RegisterAttached("Height", typeof(double), typeof(DialogHelper), new(double.NaN));

    public static readonly DependencyProperty PrimaryButtonTextProperty =
        DependencyProperty.RegisterAttached("PrimaryButtonText", typeof(string), typeof(DialogHelper), null);

    public static readonly DependencyProperty PrimaryButtonCommandProperty =
        DependencyProperty.RegisterAttached("PrimaryButtonCommand", typeof(ICommand), typeof(DialogHelper), null);

    /// <summary>
    /// Both bool flags default to false, so an element that never sets them reads false.
    /// </summary>
    public static readonly DependencyProperty DoNotCloseOnPrimaryButtonClickProperty =
        DependencyProperty.RegisterAttached("DoNotCloseOnPrimaryButtonClick", typeof(bool), typeof(DialogHelper), new(false));

    public static readonly DependencyProperty CloseButtonTextProperty =
        DependencyProperty.RegisterAttached("CloseButtonText", typeof(string), typeof(DialogHelper), null);

    public static readonly DependencyProperty CloseButtonCommandProperty =
        DependencyProperty.RegisterAttached("CloseButtonCommand", typeof(ICommand), typeof(DialogHelper), null);

    public static readonly DependencyProperty CanUserCloseProperty =
        DependencyProperty.RegisterAttached("CanUserClose", typeof(bool), typeof(DialogHelper), new(false));

    /// <summary>
    /// Each accessor pair follows the attached-property naming pattern of Get or Set plus the
    /// registered name, which is what lets XAML set these as DialogHelper.Title and so on.
    /// </summary>
    public static string GetTitle(DependencyObject element) => (string)element.GetValue(TitleProperty);

    public static void SetTitle(DependencyObject element, string value) => element.SetValue(TitleProperty, value);

    public static double GetWidth(DependencyObject element) => (double)element.GetValue(WidthProperty);

    public static void SetWidth(DependencyObject element, double value) => element.SetValue(WidthProperty, value);

    public static double GetHeight(DependencyObject element) => (double)element.GetValue(HeightProperty);

    public static void SetHeight(DependencyObject element, double value) => element.SetValue(HeightProperty, value);

    public static string GetPrimaryButtonText(DependencyObject element) => (string)element.GetValue(PrimaryButtonTextProperty);

    public static void SetPrimaryButtonText(DependencyObject element, string value) => element.SetValue(PrimaryButtonTextProperty, value);

    public static ICommand GetPrimaryButtonCommand(DependencyObject element) => (ICommand)element.GetValue(PrimaryButtonCommandProperty);

    public static void SetPrimaryButtonCommand(DependencyObject element, ICommand value) => element.SetValue(PrimaryButtonCommandProperty, value);

    public static bool GetDoNotCloseOnPrimaryButtonClick(DependencyObject element) => (bool)element.GetValue(DoNotCloseOnPrimaryButtonClickProperty);

    public static void SetDoNotCloseOnPrimaryButtonClick(DependencyObject element, bool value) => element.SetValue(DoNotCloseOnPrimaryButtonClickProperty, value);

    public static string GetCloseButtonText(DependencyObject element) => (string)element.GetValue(CloseButtonTextProperty);

    public static void SetCloseButtonText(DependencyObject element, string value) => element.SetValue(CloseButtonTextProperty, value);

    public static ICommand GetCloseButtonCommand(DependencyObject element) => (ICommand)element.GetValue(CloseButtonCommandProperty);

    public static void SetCloseButtonCommand(DependencyObject element, ICommand value) => element.SetValue(CloseButtonCommandProperty, value);

    public static bool GetCanUserClose(DependencyObject element) => (bool)element.GetValue(CanUserCloseProperty);

    public static void SetCanUserClose(DependencyObject element, bool value) => element.SetValue(CanUserCloseProperty, value);
}
