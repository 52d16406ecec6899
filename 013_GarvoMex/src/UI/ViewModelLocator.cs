/*
 * Gives views static properties to bind to, each resolving its view model from Ioc.Default on
 * every read. GetRequiredService throws when a type isn't registered, so a missing registration
 * shows up on the first binding that reads it. Whether two reads return the same instance depends
 * on how each service is registered, not on this class. It keeps no state: its properties only
 * look up services.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using GarvoMex.UI.Config;
using GarvoMex.UI.DigitalSignature;
using GarvoMex.UI.General;
using GarvoMex.UI.MainActions;
using GarvoMex.UI.MainMenu;
using GarvoMex.UI.PostActions;
using GarvoMex.UI.PreActions;
using GarvoMex.UI.ScriptEditor;
using GarvoMex.UI.ScriptExplorer;
using GarvoMex.UI.ScriptExplorer.QuickActions;
using GarvoMex.UI.Settings;
using GarvoMex.UI.Startup;
using GarvoMex.UI.Templates;
using GarvoMex.UI.TitleBar;
using GarvoMex.UI.Upgrade;
using GarvoMex.UI.Updates;

namespace GarvoMex.UI;

/// <summary>
/// The view models the views bind to ({x:Bind ui:ViewModelLocator.TitleBar...}), from the app's services.
/// </summary>
internal static class ViewModelLocator
{
    /// <summary>
    /// Read by StartupPage.ViewModel, whose recent-list click runs OpenExistingCommand with the
    /// item's full path.
    /// </summary>
    public static StartupPageViewModel StartupPage => Ioc.Default.GetRequiredService<StartupPageViewModel>();

    public static MainMenuPageViewModel MainMenuPage => Ioc.Default.GetRequiredService<MainMenuPageViewModel>();

    public static TitleBarViewModel TitleBar => Ioc.Default.GetRequiredService<TitleBarViewModel>();

    public static SettingsPageViewModel Settings => Ioc.Default.GetRequiredService<SettingsPageViewModel>();

    public static AboutAppViewModel AboutApp => Ioc.Default.GetRequiredService<AboutAppViewModel>();

    public static UpdatesDialogViewModel Updates => Ioc.Default.GetRequiredService<UpdatesDialogViewModel>();

    public static GeneralPageViewModel General => Ioc.Default.GetRequiredService<GeneralPageViewModel>();

    public static InstallViewModel Install => Ioc.Default.GetRequiredService<InstallViewModel>();

    public static UninstallViewModel Uninstall => Ioc.Default.GetRequiredService<UninstallViewModel>();

    public static RepairViewModel Repair => Ioc.Default.GetRequiredService<RepairViewModel>();

    public static PreInstallViewModel PreInstall => Ioc.Default.GetRequiredService<PreInstallViewModel>();

    public static PreUninstallViewModel PreUninstall => Ioc.Default.GetRequiredService<PreUninstallViewModel>();

    public static PreRepairViewModel PreRepair => Ioc.Default.GetRequiredService<PreRepairViewModel>();

    public static PostInstallViewModel PostInstall => Ioc.Default.GetRequiredService<PostInstallViewModel>();

    public static PostUninstallViewModel PostUninstall => Ioc.Default.GetRequiredService<PostUninstallViewModel>();

    public static PostRepairViewModel PostRepair => Ioc.Default.GetRequiredService<PostRepairViewModel>();

    /// <summary>
    /// UpgradeActionPage gets this view model through its DataContext, not through this property.
    /// </summary>
    public static UpgradeViewModel Upgrade => Ioc.Default.GetRequiredService<UpgradeViewModel>();

    public static ScriptEditorViewModel ScriptEditor => Ioc.Default.GetRequiredService<ScriptEditorViewModel>();

    public static ConfigPageViewModel ConfigPage => Ioc.Default.GetRequiredService<ConfigPageViewModel>();

    public static TemplatesViewModel Templates => Ioc.Default.GetRequiredService<TemplatesViewModel>();

    public static DigitalSignaturePageViewModel DigitalSignature => Ioc.Default.GetRequiredService<DigitalSignaturePageViewModel>();

    public static QuickActionsPageViewModel QuickActions => Ioc.Default.GetRequiredService<QuickActionsPageViewModel>();

    public static BuiltInSnippetsPageViewModel BuiltInSnippets => Ioc.Default.GetRequiredService<BuiltInSnippetsPageViewModel>();

    public static UserSnippetsPageViewModel UserSnippets => Ioc.Default.GetRequiredService<UserSnippetsPageViewModel>();
}
