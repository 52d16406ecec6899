/*
 * Starts the desktop application. The constructor turns on JIT profile recording. The launch
 * handler registers services, view models and dialog mappings in one dependency-injection
 * container and installs it as the shared Ioc.Default locator. Launch then follows a fixed order:
 * snippet migration starts in the background, the license is validated, signing binaries are
 * located and the core view models are created. Only after migration finishes is the main window
 * built, shown and positioned, followed by telemetry, a runtime check and an update check.
 */
using SelraTix.WinUI.Commons;
using SelraTix.WinUI.Commons.Commands;
using SelraTix.WinUI.Commons.Controls;
using SelraTix.WinUI.Commons.Dialogs;
using GarvoMex.Base;
using GarvoMex.Services;
using GarvoMex.Snippets;
using GarvoMex.Templates;
using GarvoMex.UI;
using GarvoMex.UI.Config;
using GarvoMex.UI.DigitalSignature;
using GarvoMex.UI.General;
using GarvoMex.UI.Help;
using GarvoMex.UI.MainActions;
using GarvoMex.UI.MainMenu;
using GarvoMex.UI.Navigation;
using GarvoMex.UI.ScriptEditor;
using GarvoMex.UI.ScriptExplorer;
using GarvoMex.UI.ScriptExplorer.QuickActions;
using GarvoMex.UI.Settings;
using GarvoMex.UI.Startup;
using GarvoMex.UI.Templates;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml;
using System.Reflection;
using SelraTix.AppInsights;
using CommunityToolkit.Mvvm.DependencyInjection;
using SelraTix.Commons;
using GarvoMex.Resources;
using System.Runtime;
using SelraTix.Licensing;
using SelraTix.Signature;
using SelraTix.Toolbox.AppInsights;
using GarvoMex.UI.PostActions;
using GarvoMex.UI.PowerShell;
using GarvoMex.UI.PreActions;
using GarvoMex.UI.Progress;
using GarvoMex.UI.TitleBar;
using GarvoMex.UI.Upgrade;
using GarvoMex.UI.Updates;
using SelraTix.Updates;
using SelraTix.Logging;

namespace GarvoMex;

/// <summary>
/// Provides application-specific behavior to supplement the default Application class.
/// </summary>
public partial class App : Application
{
    public App()
    {
        // The JIT profile lives in the user data directory, so later launches can compile recorded
        // methods ahead on background threads. The root must be set before StartProfile is called,
        // otherwise profiling is ignored.
        ProfileOptimization.SetProfileRoot(MwAppSettings.UserDataDirectory);
        ProfileOptimization.StartProfile("mw.jit.profile");

        // Runs after profiling has started, so the JIT work for loading the application's XAML is
        // recorded too.
        InitializeComponent();
    }

    /// <summary>
    /// Assigned once in OnLaunched, after snippet migration has been awaited. Anything that reads
    /// it before then gets null.
    /// </summary>
    public static MainWindow Window { get; private set; }

    /// <summary>
    /// The order matters here. The container must be configured before any Ioc.Default lookup, and
    /// the migration task is awaited before the main window is requested.
    /// </summary>
    protected override async void OnLaunched(LaunchActivatedEventArgs args)
    {
        // Subscribed first so that failures anywhere later in launch reach the handler below.
        UnhandledException += App_UnhandledException;

        CultureInfoExtensions.ConfigureAsInvariant();

        // This one version value feeds the app info, logging, licensing and the launch telemetry
        // event, so all of them report the same number.
        var version = Assembly.GetEntryAssembly().GetName().Version;

        var appInfo = new MwAppInfo("GarvoMex", version);
        Logger.Configure("mw", version);

        // Most entries are singletons. Several interfaces are registered more than once, such as
        // IOpenDatabaseAction, IExecuteInstallerCommandBuilder and IProjectActionProcessor.
        // GetServices returns every registration, while a single GetService returns only the last
        // one. Each IProjectActionProcessor and ISearchableScriptExplorerViewModel entry is a
        // factory that returns the concrete view model's singleton, so the interface and the class
        // resolve to one shared instance rather than two.
        var serviceCollection = new ServiceCollection()
            .AddSingleton(appInfo)
            .AddSingleton<MwAppSettings>()
            .AddSingleton<TemplatesSettings>()
            .AddSingleton<SigningSettings>()
            .AddSingleton<MwFilesAndDirectories>()
            .AddSingleton<LicenseManager>(p => new LicenseManager("GarvoMex", version, "GarvoMex.Resources.SelraTix.cer"))
            .AddSingleton<IOpenDatabaseAction, OpenMsiAction>()
            .AddSingleton<IOpenDatabaseAction, OpenMstAction>()
            .AddSingleton<OpenDatabaseService>()
            .AddSingleton<IDialogService, DialogService>()
            .AddSingleton<ExecuteInstallerCommandBuilderLocator>()
            .AddSingleton<IExecuteInstallerCommandBuilder, MsiExecuteInstallerCommandBuilder>()
            .AddSingleton<IExecuteInstallerCommandBuilder, MstExecuteInstallerCommandBuilder>()
            .AddSingleton<IExecuteInstallerCommandBuilder, MspExecuteInstallerCommandBuilder>()
            .AddSingleton<IExecuteInstallerCommandBuilder, ExeExecuteInstallerCommandBuilder>()
            .AddSingleton<IExecuteInstallerCommandBuilder, AppXExecuteInstallerCommandBuilder>()
            .AddSingleton<IExecuteInstallerCommandBuilder, MsixExecuteInstallerCommandBuilder>()
            .AddSingleton<IExecuteInstallerCommandBuilder, MsixBundleExecuteInstallerCommandBuilder>()
            .AddSingleton<IExecuteInstallerCommandBuilder, AppXBundleExecuteInstallerCommandBuilder>()
            .AddSingleton<SnippetsManager>()
            .AddSingleton<WindowProvider<MainWindow>>()
            .AddSingleton<WindowProvider<ScriptExplorerWindow>>()
            .AddSingleton<IWindowManager, WindowManager<MainWindow>>()
            .AddSingleton<IDialogManager>(sp =>
            {
                // Maps each dialog view-model type to the view that displays it. Several view
                // models share DataCardEditDialog, and a view model missing from this map has no
                // view registered here.
                var dialogDescriptor = new Dictionary<Type, TypeDescriptor>()
                {
                    { typeof(WebView2RequiredDialogViewModel), new(typeof(WebView2RequiredDialog)) },
                    { typeof(GeneralInfo), new(typeof(EditGeneralInfoDialog)) },
                    { typeof(ActivateLicenseDialogViewModel), new(typeof(ActivateLicenseDialog)) },
                    { typeof(ProFeatureDialogViewModel), new(typeof(ProFeatureDialog)) },
                    { typeof(RemoveMsiUsingProductCodeViewModel), new(typeof(DataCardEditDialog)) },
                    { typeof(RemoveExeUsingCommandLineViewModel), new(typeof(DataCardEditDialog)) },
                    { typeof(RemoveMsiUsingProductNameGeneralInfoViewModelV3), new(typeof(DataCardEditDialog)) },
                    { typeof(RemoveMsiUsingProductNameGeneralInfoViewModelV4), new(typeof(DataCardEditDialog)) },
                    { typeof(RemoveMsiUsingProductNameFilterViewModelV3), new(typeof(RemoveMsiUsingProductNameFilterDialog)) },
                    { typeof(RemoveMsiUsingProductNameFilterViewModelV4), new(typeof(RemoveMsiUsingProductNameFilterDialog)) },
                    { typeof(TemplateViewModel), new(typeof(DataCardEditDialog)) },
                    { typeof(EditNotesDialogViewModel), new(typeof(EditNotesDialog)) },
                    { typeof(DigitalSignatureViewModel), new(typeof(DataCardEditDialog)) },
                    { typeof(EditDetectionScriptDialogViewModel), new(typeof(EditDetectionScriptDialog)) },
                    { typeof(ProgressDialogViewModel), new(typeof(ProgressDialog)) },
                    { typeof(PickColorDialogViewModel), new(typeof(PickColorDialog)) },
                    { typeof(RegistryKeyDetectionMethodViewModel), new(typeof(EditRegistryKeyDetectionMethodDialog)) },
                };

                // Built with the main window's provider, so dialogs from this manager are tied to
                // the main window.
                return new DialogManager<MainWindow>(sp.GetService<WindowProvider<MainWindow>>(), dialogDescriptor);
            })
            .AddKeyedSingleton<IWindowManager, WindowManager<ScriptExplorerWindow>>("ScriptExplorerWindowManager")
            .AddKeyedSingleton<IDialogManager>("ScriptExplorerDialogManager", (sp, key) =>
            {
                // The script explorer window gets its own keyed dialog manager with a smaller map.
                // ProgressDialogViewModel appears in both maps, so either window can show
                // progress. Consumers must use the same key string to receive this instance.
                var dialogDescriptor = new Dictionary<Type, TypeDescriptor>()
                {
                    { typeof(EditSnippetDialogViewModel), new(typeof(EditSnippetDialog)) },
                    { typeof(ProgressDialogViewModel), new(typeof(ProgressDialog)) },
                };

                return new DialogManager<ScriptExplorerWindow>(sp.GetService<WindowProvider<ScriptExplorerWindow>>(), dialogDescriptor);
            })
            .AddSingleton<IAppDeployToolkitProjectManager, AppDeployToolkitProjectManager>()
            .AddSingleton<MainWindowNavigationService>()
            .AddKeyedSingleton<INavigationService, QuickActionsNavigationService>("QuickActionsNavigationService")
            .AddSingleton<HyperlinkCommands>()
            .AddSingleton<ClipboardCommands>()
            .AddSingleton<MainWindowViewModel>()
            .AddSingleton<StartupPageViewModel>()
            .AddSingleton<IProjectActionProcessor>(p => p.GetService<StartupPageViewModel>())
            .AddSingleton<MainMenuPageViewModel>()
            .AddSingleton<IProjectActionProcessor>(p => p.GetService<MainMenuPageViewModel>())
            .AddSingleton<TitleBarViewModel>()
            .AddSingleton<IProjectActionProcessor>(p => p.GetService<TitleBarViewModel>())
            .AddSingleton<GeneralPageViewModel>()
            .AddSingleton<IProjectActionProcessor>(p => p.GetService<GeneralPageViewModel>())
            .AddSingleton<InstallViewModel>()
            .AddSingleton<IProjectActionProcessor>(p => p.GetService<InstallViewModel>())
            .AddSingleton<UninstallViewModel>()
            .AddSingleton<IProjectActionProcessor>(p => p.GetService<UninstallViewModel>())
            .AddSingleton<RepairViewModel>()
            .AddSingleton<IProjectActionProcessor>(p => p.GetService<RepairViewModel>())
            .AddSingleton<PreInstallViewModel>()
            .AddSingleton<IProjectActionProcessor>(p => p.GetService<PreInstallViewModel>())
            .AddSingleton<PreUninstallViewModel>()
            .AddSingleton<IProjectActionProcessor>(p => p.GetService<PreUninstallViewModel>())
            .AddSingleton<PreRepairViewModel>()
            .AddSingleton<IProjectActionProcessor>(p => p.GetService<PreRepairViewModel>())
            .AddSingleton<PostInstallViewModel>()
            .AddSingleton<IProjectActionProcessor>(p => p.GetService<PostInstallViewModel>())
            .AddSingleton<PostUninstallViewModel>()
            .AddSingleton<IProjectActionProcessor>(p => p.GetService<PostUninstallViewModel>())
            .AddSingleton<PostRepairViewModel>()
            .AddSingleton<IProjectActionProcessor>(p => p.GetService<PostRepairViewModel>())
            .AddSingleton<UpgradeViewModel>()
            .AddSingleton<IProjectActionProcessor>(p => p.GetService<UpgradeViewModel>())
            .AddSingleton<ScriptEditorViewModel>()
            .AddSingleton<IProjectActionProcessor>(p => p.GetService<ScriptEditorViewModel>())
            .AddSingleton<ConfigPageViewModel>()
            .AddSingleton<IProjectActionProcessor>(p => p.GetService<ConfigPageViewModel>())
            .AddSingleton<TemplatesViewModel>()
            .AddSingleton<IProjectActionProcessor>(p => p.GetService<TemplatesViewModel>())
            .AddSingleton<DigitalSignaturePageViewModel>()
            .AddSingleton<IProjectActionProcessor>(p => p.GetService<DigitalSignaturePageViewModel>())
            .AddSingleton<PowerShellEditorWorkspaceViewModel>()
            .AddSingleton<IProjectActionProcessor>(p => p.GetService<PowerShellEditorWorkspaceViewModel>())
            .AddSingleton<SettingsPageViewModel>()
            .AddSingleton<AboutAppViewModel>()
            .AddSingleton<IUpdatesNotificationManager, UpdatesNotificationManager>()
            .AddSingleton<UpdatesService>(p => new UpdatesService(p.GetService<IUpdatesNotificationManager>(), MwResources.UpdatesServerUrl))
            .AddSingleton<UpdatesDialogViewModel>()
            .AddSingleton<ScriptExplorerWindowViewModel>()
            .AddSingleton<BuiltInSnippetsPageViewModel>()
            .AddSingleton<ISearchableScriptExplorerViewModel>(p => p.GetService<BuiltInSnippetsPageViewModel>())
            .AddSingleton<UserSnippetsPageViewModel>()
            .AddSingleton<ISearchableScriptExplorerViewModel>(p => p.GetService<UserSnippetsPageViewModel>())
            .AddSingleton<QuickActionsPageViewModel>()
            .AddSingleton<ISearchableScriptExplorerViewModel>(p => p.GetService<QuickActionsPageViewModel>())
            .AddTransient<ActivateLicenseDialogViewModel>()
            .AddTransient<EditDetectionScriptDialogViewModel>()
            .AddMpAppInsights(MwResources.AppInsightsConnectionString, MwResources.TelementryControlUrl, MwResources.SubscriptionKey);


        // The provider is built once and becomes the global locator, and every Ioc.Default call
        // below depends on this step. Singletons are created lazily, on their first request.
        Ioc.Default.ConfigureServices(serviceCollection.BuildServiceProvider());

        var settings = Ioc.Default.GetService<MwAppSettings>();

        // Migration is started without awaiting it. It overlaps with license validation and
        // signing setup, and is awaited just before the window is created.
        var snippetsMigration = new SnippetsMigration(MwAppSettings.UserDataDirectory);
        Task migrationTask = snippetsMigration.Migrate();

        var licenseManager = Ioc.Default.GetService<LicenseManager>();

        // The ".." segment points at the parent of the application's base directory.
        var rootInstallDirectoryLicenseFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "license.lic");

        // Only the first license file that exists is validated, in this order: the user's file
        // from settings, then license.lic in the parent directory, then the base license path. For
        // example, if the settings path is missing but the parent file exists, the parent file is
        // used and the base file is never read.
        if (File.Exists(settings.UserLicenseFile))
        {
            licenseManager.ValidateFromFile(settings.UserLicenseFile);
        }
        else if (File.Exists(rootInstallDirectoryLicenseFile))
        {
            licenseManager.ValidateFromFile(rootInstallDirectoryLicenseFile);
        }
        else
        {
            // The fallback path is passed on without an existence check.
            licenseManager.ValidateFromFile(Ioc.Default.GetService<MwFilesAndDirectories>().BaseLicenseFilePath);
        }

        // Uses the same two-place search as the license. The local SignTool folder wins over the
        // one in the parent directory.
        var signToolDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SignTool");

        var rootInstallSignToolDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "SignTool");

        // If neither directory exists, ConfigureBinaries is not called at all.
        if (Directory.Exists(signToolDirectory))
        {
            SignTool.ConfigureBinaries(signToolDirectory);
        }
        else if (Directory.Exists(rootInstallSignToolDirectory))
        {
            SignTool.ConfigureBinaries(rootInstallSignToolDirectory);
        }

        // Resolving these singletons creates them and their dependencies before the window exists.
        // The returned instances are discarded.
        Ioc.Default.GetService<MainWindowViewModel>();
        Ioc.Default.GetService<TitleBarViewModel>();
        Ioc.Default.GetService<StartupPageViewModel>();

        // Awaited only after the synchronous setup, so migration overlaps that work but always
        // completes before the main window is provided.
        await migrationTask;

        // Comes from the same WindowProvider singleton that the main dialog manager was given.
        Window = Ioc.Default.GetService<WindowProvider<MainWindow>>().Provide();

        // The replacement context is set from inside the window's dispatcher queue, so it is
        // installed on the UI thread. TryEnqueue only queues the work, which runs once the UI
        // thread is free, not immediately.
        Window.DispatcherQueue.TryEnqueue(() => SynchronizationContext.SetSynchronizationContext(new SynchronizationContextFixup(Window.DispatcherQueue)));

        Window.Activate();

        // Placement reads the settings resolved earlier and runs after the window has been
        // activated.
        WindowStartupPositionManager.Setup(Window, settings);

        // The launch event carries the app info and the license state produced by the validation
        // above.
        Ioc.Default.GetService<ITelemetryProvider>().SendEvent(new MwLaunchEvent(appInfo, licenseManager.GetLicense()));

        // Without the WebView2 runtime the editors can't load: the dialog offers it and ends the app.
        await PowerShellEditor.TestForRuntime();

        // The update check runs last, after the runtime test has completed.
        await Ioc.Default.GetService<UpdatesDialogViewModel>().CheckForUpdatesCommand.ExecuteAsync(false);
    }

    private void App_UnhandledException(object sender, Microsoft.UI.Xaml.UnhandledExceptionEventArgs e)
    {
        // Marking the exception handled stops the framework from terminating the app for it. The
        // shared handler then processes the exception.
        e.Handled = true;
        _exceptionHandler.Handle(e.Exception);
    }

    /// <summary>
    /// One handler instance exists for the App's lifetime. It is created with the App object, so it
    /// is ready before OnLaunched subscribes to it.
    /// </summary>
    private readonly ExceptionHandler _exceptionHandler = new();
}
