/*
 * Prepares the configuration page once it has loaded. It widens the vertical cache of every items
 * repeater in its visual tree. It chooses the MSI log path descriptions by the view model's
 * toolkit version flag. Each settings card is put into the visual state that matches its enabled
 * flag.
 */
using CommunityToolkit.WinUI.Controls;
using CommunityToolkit.WinUI;
using GarvoMex.UI.Config;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using System.Linq;

namespace GarvoMex.UI.Config;

public sealed partial class ConfigPage : Page
{
    public ConfigPage()
    {
        InitializeComponent();
        Loaded += ConfigPage_Loaded;
    }

    private void ConfigPage_Loaded(object sender, RoutedEventArgs e)
    {
        // This runs in Loaded because the descendants exist only once the visual tree is built.
        foreach (ItemsRepeater itemsRepeater in this.FindDescendants().OfType<ItemsRepeater>())
        {
            itemsRepeater.VerticalCacheLength = 30D;
        }

        // Any other DataContext leaves both descriptions unchanged.
        if (DataContext is ConfigPageViewModel viewModel)
        {
            if (viewModel.IsV41Project)
            {
                MsiLogPathSettingsCard.Description = "Folder path used for MSI logging. Uses the same path as Toolkit logs when null or empty.";
                MsiLogPathNoAdminRightsSettingsCard.Description = "Log path used for MSI logging when RequireAdmin is False. Uses the same path as Toolkit logs when null or empty.";
            }
            else
            {
                MsiLogPathSettingsCard.Description = "Folder path used for MSI logging.";
                MsiLogPathNoAdminRightsSettingsCard.Description = "Log path used for MSI logging when RequireAdmin is False.";
            }
        }
    }

    private void SettingsCard_Loaded(object sender, RoutedEventArgs e)
    {
        var settingsCard = (SettingsCard)sender;
        // No transitions are used, so the card jumps straight to the matching state.
        VisualStateManager.GoToState(settingsCard, settingsCard.IsEnabled ? "Normal" : "Disabled", false);
    }
}
