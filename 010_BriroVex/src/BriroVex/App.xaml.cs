/*
 * The start of BriroVex: the log, the services that DependencyManager hands out, the licence read
 * from its file (as mrp reads it), and every exception that a command leaves unhandled shown by
 * ExceptionHandler. DependencyManager makes one shared instance of each type on first use (the
 * view models, the configs, the snapshot and build services); the types whose constructors take
 * arguments are registered here (LicenseManager, for the product this assembly names, by
 * AssemblyInitializer as in mrp).
 */
namespace BriroVex
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Threading;
    using BriroVex.Presentation;
    using BriroVex.ViewModels;
    using BriroVex.Views;
    using SelraTix.Commons;
    using SelraTix.Licensing;
    using SelraTix.Logging;

    public partial class App : Application
    {
        private const string Product = "BriroVex";

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            CultureInfoExtensions.ConfigureAsInvariant();
            AssemblyInitializer.Initialize(true);
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            Logger.Configure(Product, version);

            DispatcherUnhandledException += OnDispatcherUnhandledException;
            TaskScheduler.UnobservedTaskException += (o, args) => Logger.Error("Unobserved task exception.", args.Exception);
            AppDomain.CurrentDomain.UnhandledException += (o, args) => Logger.Error("Unhandled exception.", args.ExceptionObject as Exception);

            DependencyManager.Register(() => new AboutViewModel(Product, $"{version.Major}.{version.Minor}.{version.Build}"));

            ValidateLicenseFromFile();

            new MainWindow().Show();
        }

        private static void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Logger.Error("Command failed.", e.Exception);
            e.Handled = true;
            _ = DependencyManager.Find<ExceptionHandler>().Handle(e.Exception);
        }

        private static void ValidateLicenseFromFile()
        {
            var licenseManager = DependencyManager.Find<LicenseManager>();
            var files = DependencyManager.Find<MrpFilesAndDirectories>();

            licenseManager.ValidateFromFile(File.Exists(files.AppDataLicensePath) ? files.AppDataLicensePath : files.BaseLicenseFilePath);
        }
    }
}
