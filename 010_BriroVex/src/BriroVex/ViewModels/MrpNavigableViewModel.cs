/*
 * Base for the wizard's page view models, giving each page the shared Next and Back commands of
 * the TabControlViewModel and a per-page selection hook. It also offers derived pages a shared
 * license prompt that can open a login window.
 */
using MahApps.Metro.Controls.Dialogs;
using SelraTix.Commons;
using SelraTix.Presentation;
using SelraTix.Shared;
using SelraTix.Tpw.Explorer;
using BriroVex.Views;
using System.Threading.Tasks;

namespace BriroVex.ViewModels
{
    public abstract class MrpNavigableViewModel : NotifyDataErrorInfoSupport2
    {
        protected MrpNavigableViewModel()
            : base()
        {
        }

        /// <summary>
        /// Resolved from DependencyManager on every access, so all pages drive the same tab-control
        /// commands.
        /// </summary>
        public IAsyncCommand NextCommand => DependencyManager.Find<TabControlViewModel>().NextCommand;

        public IAsyncCommand BackCommand => DependencyManager.Find<TabControlViewModel>().BackCommand;

        public abstract Task HandleTabItemSelected(bool backwards = false);

        protected async Task ShowProRequiredWindow()
        {
            await ProLicenseFeatureController.ShowProRequiredWindow(new MetroDialogSettings
            {
                AffirmativeButtonText = "Yes",
                NegativeButtonText = "No",
                FirstAuxiliaryButtonText = "Activate",
                ColorScheme = MetroDialogColorScheme.Theme
            },
            MessageDialogStyle.AffirmativeAndNegativeAndSingleAuxiliary,
                () => ExplorerWrapper.OpenWebExplorer("https://www.vendor.example/pricing"),
                () =>
                {
                    var vm = new LoginViewModel();
                    WindowManager.CreateWindow<LoginWindow>(vm, true);
                    vm.ShowModalWindow();
                });

            // A null property name raises change notification for all properties, so bindings that
            // depend on license state refresh after the dialog closes.
            OnPropertyChanged(null);
        }

        /// <summary>
        /// Advances only when the shared command allows it; otherwise it completes without moving,
        /// so callers need no CanExecute check of their own.
        /// </summary>
        private protected async Task Next()
        {
            if (NextCommand.CanExecute(null))
            {
                await NextCommand.ExecuteAsync();
            }
            else
            {
                await Task.CompletedTask;
            }
        }

        private protected async Task Back()
        {
            if (BackCommand.CanExecute(null))
            {
                await BackCommand.ExecuteAsync();
            }
            else
            {
                await Task.CompletedTask;
            }
        }
    }
}
