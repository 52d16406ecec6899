/*
 * Opens the captured file and registry managers from the cleanup step. The first time, each
 * command builds the needed tree in the shared MrpVmContext behind a progress dialog. It then
 * hands that tree's roots to a new manager view model and shows its window modally. Because the
 * roots are shared, includes and excludes made in a manager stay in the context for later steps
 * and later openings.
 */
using SelraTix.Commons;
using SelraTix.Presentation;
using SelraTix.Views;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace BriroVex.ViewModels
{
    public class CleanupViewModel : MrpNavigableViewModel
    {
        public CleanupViewModel()
        {
            ManageCapturedFilesCommand = new AsyncCommandDelegate(ManageCapturedFiles);
            ManageCapturedRegistriesCommand = new AsyncCommandDelegate(ManageCapturedRegistries);
        }

        #region COMMANDS
        public ICommand ManageCapturedFilesCommand { get; }
        public ICommand ManageCapturedRegistriesCommand { get; }
        #endregion

        #region METHODS
        private async Task ManageCapturedFiles()
        {
            var worker = new WorkerWithProgressDialog();
            var context = DependencyManager.Find<MrpVmContext>();

            // The tree is built only when the context has none yet. Later openings reuse the same
            // tree, keeping earlier edits, and the progress dialog then has nothing to do.
            await worker.ExecuteAction(() =>
            {
                if (context.FileTree is null)
                {
                    worker.SetMessage("Initializing captured file manager...");
                    context.InitFileTree();
                }
            });

            // The manager gets the context's own root nodes rather than a copy of the tree.
            var capFileManagerViewModel = new CapturedFileManagerViewModel(context.FileTree.Roots);
            WindowManager.CreateWindow<CapturedFileManagerWindow>(capFileManagerViewModel, true);
            capFileManagerViewModel.ShowModalWindow();
        }
        private async Task ManageCapturedRegistries()
        {
            var worker = new WorkerWithProgressDialog();
            var context = DependencyManager.Find<MrpVmContext>();

            await worker.ExecuteAction(() =>
            {
                if (context.RegistryTree is null)
                {
                    worker.SetMessage("Initializing captured registry manager...");
                    context.InitRegistryTree();
                }
            });

            var capRegistryManagerViewModel = new CapturedRegistryManagerViewModel(context.RegistryTree.Roots);
            WindowManager.CreateWindow<CapturedRegistryManagerWindow>(capRegistryManagerViewModel, true);
            capRegistryManagerViewModel.ShowModalWindow();
        }

        /// <summary>
        /// Selecting this tab, forwards or backwards, does no work.
        /// </summary>
        public override async Task HandleTabItemSelected(bool backwards = false)
        {
            await Task.CompletedTask;
        }
        #endregion
    }
}
