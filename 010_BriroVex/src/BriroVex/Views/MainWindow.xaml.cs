/*
 * Sets up the main window by restoring saved size, position and state from the app settings and
 * saving them back through a callback. After an asynchronous support-expiry check it may show a
 * physical-computer warning, and it sends a launch event with the version and a callback that
 * opens a modal sign-in window.
 */
namespace BriroVex.Views {
    using System;
    using System.Reflection;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using MahApps.Metro.Controls;
    using SelraTix.Commons;
    using SelraTix.Presentation;
    using SelraTix.Shared;
    using SelraTix.Shared.Presentation;
    using SelraTix.Support;
    using SelraTix.WPF.Commons;
    using BriroVex.Config;
    using BriroVex.ViewModels;

    public partial class MainWindow : MetroWindow {

        public MainWindow () {
            InitializeComponent ();

            FocusVisualStyleRemover.Execute ();

            InitWindowStartupSettings ();

            // Get MainWindowViewModel
            var mainWindowViewModel = DependencyManager.Find<MainWindowViewModel> ();

            // The continuation runs whether the support check succeeds or faults, and it is
            // scheduled on the UI context captured here, so the warning command runs on the
            // dispatcher after the check.
            _ = SupportDialogProvider
                .CheckForExpiringSupport ()
                .ContinueWith ((t) => {
                    if (mainWindowViewModel.IsPhysicalPC) {
                        mainWindowViewModel.ShowWarningPhysicalPCCommand.Execute (null);
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext ());

            var version = Assembly.GetExecutingAssembly ().GetName ().Version;
            TelemetryProvider.SendLaunchEvent (
                "BriroVex",
                $"{version.Major}.{version.Minor}.{version.Build}",
                () => {
                    var loginViewModel = new LoginViewModel ();
                    WindowManager
                        .CreateWindow<LoginWindow> (loginViewModel, isModal: true);
                    loginViewModel.ShowModalWindow ();
                });
        }

        private void InitWindowStartupSettings () {
            var appConfig = DependencyManager.Find<MrpAppSettingsConfig> ();

            // Any setting missing from the config falls back to its type's default, so a null
            // WindowWidth becomes 0.
            Action<WindowStartupPositionSettings> loadingAction = (win) => {
                win.WindowTop = appConfig.WindowTop ?? default;
                win.WindowLeft = appConfig.WindowLeft ?? default;
                win.WindowHeight = appConfig.WindowHeight ?? default;
                win.WindowWidth = appConfig.WindowWidth ?? default;
                win.WindowState = appConfig.WindowState ?? default;
            };

            // Copies the current geometry back and persists the config at once with Save.
            Action<WindowStartupPositionSettings> savingAction = (win) => {
                appConfig.WindowTop = win.WindowTop;
                appConfig.WindowLeft = win.WindowLeft;
                appConfig.WindowHeight = win.WindowHeight;
                appConfig.WindowWidth = win.WindowWidth;
                appConfig.WindowState = win.WindowState;
                appConfig.Save ();
            };

            _ = WindowStartupPositionManager.Setup (this, loadingAction, savingAction);
        }
    }
}
