using CommunityToolkit.Mvvm.DependencyInjection;
using GarvoMex.UI.MainMenu;
using GarvoMex.UI.Settings;
using GarvoMex.UI.Startup;
using GarvoMex.UI.TitleBar;

namespace GarvoMex.UI;

/// <summary>
/// The view models the views bind to ({x:Bind ui:ViewModelLocator.TitleBar...}), from the app's services.
/// </summary>
internal static class ViewModelLocator
{
    public static StartupPageViewModel StartupPage => Ioc.Default.GetRequiredService<StartupPageViewModel>();

    public static MainMenuPageViewModel MainMenuPage => Ioc.Default.GetRequiredService<MainMenuPageViewModel>();

    public static TitleBarViewModel TitleBar => Ioc.Default.GetRequiredService<TitleBarViewModel>();

    public static SettingsPageViewModel Settings => Ioc.Default.GetRequiredService<SettingsPageViewModel>();

    public static AboutAppViewModel AboutApp => Ioc.Default.GetRequiredService<AboutAppViewModel>();
}
