/*
 * When the build tab is selected, this shows one progress dialog while the MSI build view model
 * and then the MSIX build view model run their own tab-selection handling. The second call starts
 * only after the first finishes, and both get the same backwards flag.
 */
using System.Threading.Tasks;
using SelraTix.Commons;
using SelraTix.Presentation;
using SelraTix.ViewModels;

namespace BriroVex.ViewModels
{
    public class BuildViewModel : MrpNavigableViewModel
    {
        public async override Task HandleTabItemSelected(bool backwards = false)
        {
            await SelraTix.Presentation.ActionWithProgressDialog.Create().WithInitialMessage("Initializing build view...").WithoutDelay().InvokeAsync(async awpd =>
            {
                await DependencyManager.Find<BuildMsiViewModel>().HandleTabItemSelected(backwards);
                await DependencyManager.Find<BuildMsixViewModel>().HandleTabItemSelected(backwards);
            });
        }    
    }
}
