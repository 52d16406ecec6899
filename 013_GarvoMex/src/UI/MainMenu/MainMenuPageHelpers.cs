/*
 * Declares three attached dependency properties, each with a static get/set pair that reads or
 * writes it on any DependencyObject. MainMenuPage uses them to coordinate navigation with its
 * surrounding UI. SelectedPage both drives navigation and records it, and AuxControlsDataContext
 * supplies the data context for the page's auxiliary controls.
 */
using Microsoft.UI.Xaml;
using GarvoMex.UI.Helpers;

namespace GarvoMex.UI.MainMenu;

/// <summary>
/// MainMenuPageHelpers contains helper DependencyProperties for the MainMenuPage
/// </summary>
public class MainMenuPageHelpers
{
    /// <summary>
    /// Setting this on a MainMenuPage navigates to that item once NavView has loaded. After each
    /// navigation the page writes the item back, or restores its previous value when the frame
    /// stopped the navigation.
    /// </summary>
    public static readonly DependencyProperty SelectedPageProperty =
        DependencyProperty.RegisterAttached(
            name: "SelectedPage",
            propertyType: typeof(MainMenuPageItem),
            ownerType: typeof(MainMenuPageHelpers),
            defaultMetadata: null);

    /// <summary>
    /// MainMenuPage reads this from the page shown in its frame to bind its auxiliary controls. It
    /// reads its own value of this property as the converter's default data context.
    /// </summary>
    public static readonly DependencyProperty AuxControlsDataContextProperty =
        DependencyProperty.RegisterAttached(
            name: "AuxControlsDataContext",
            propertyType: typeof(object),
            ownerType: typeof(MainMenuPageHelpers),
            defaultMetadata: null);

    public static readonly DependencyProperty AuxControlsTemplateProperty =
        DependencyProperty.RegisterAttached(
            name: "AuxControlsTemplate",
            propertyType: typeof(DataTemplate),
            ownerType: typeof(MainMenuPageHelpers),
            defaultMetadata: null);

    public static MainMenuPageItem? GetSelectedPage(DependencyObject d) => (MainMenuPageItem?)d.GetValue(SelectedPageProperty);
    public static void SetSelectedPage(DependencyObject d, MainMenuPageItem? value) => d.SetValue(SelectedPageProperty, value);

    public static object? GetAuxControlsDataContext(DependencyObject d) => d.GetValue(AuxControlsDataContextProperty);
    public static void SetAuxControlsDataContext(DependencyObject d, object? value) => d.SetValue(AuxControlsDataContextProperty, value);

    public static DataTemplate? GetAuxControlsTemplate(DependencyObject d) => (DataTemplate?)d.GetValue(AuxControlsTemplateProperty);
    public static void SetAuxControlsTemplate(DependencyObject d, DataTemplate? value) => d.SetValue(AuxControlsTemplateProperty, value);
}
