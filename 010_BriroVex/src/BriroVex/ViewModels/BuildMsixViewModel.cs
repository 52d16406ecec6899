/*
 * The MSIX part of the build tab: validates the included captured files and registry entries
 * against the MSIX validation rules behind a progress dialog, then shows the findings (or that
 * the package passed) through MsixValidationViewModel.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using SelraTix.Commons;
using SelraTix.Presentation;

namespace BriroVex.ViewModels
{
    public class BuildMsixViewModel : MrpNavigableViewModel
    {
        public BuildMsixViewModel()
        {
            ValidateCommand = new AsyncCommandDelegate(ValidateMsix);
        }

        public ICommand ValidateCommand { get; }

        /// <summary>
        /// The trees that validation reads are built with the build tab (BuildMsiViewModel), so
        /// selecting it, forwards or backwards, does no work here.
        /// </summary>
        public override async Task HandleTabItemSelected(bool backwards = false)
        {
            await Task.CompletedTask;
        }

        private async Task ValidateMsix()
        {
            MsixValidationViewModel validation = null;

            await ActionWithProgressDialog.Create().WithInitialMessage("Validating MSIX compatibility...").WithoutDelay().InvokeAsync(async awpd =>
            {
                var context = DependencyManager.Find<MrpVmContext>();
                await Task.Run(() =>
                {
                    if (context.FileTree == null)
                    {
                        context.InitFileTree();
                    }

                    if (context.RegistryTree == null)
                    {
                        context.InitRegistryTree();
                    }
                });

                validation = new MsixValidationViewModel();
                await validation.Validate(awpd.ProgressCallback);
            });

            validation.ShowResult();
        }
    }
}
