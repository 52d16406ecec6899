/*
 * Backs the About window by building an AboutModel from the given product name and version. It
 * exposes one command that opens the login window modally.
 */
using SelraTix.Commons;
using SelraTix.Models;
using SelraTix.Presentation;
using BriroVex.Views;
using System.ComponentModel;
using System.Windows.Input;

namespace BriroVex.ViewModels
{
    public class AboutViewModel : WindowViewModel, INotifyDataErrorInfo
    {
        public AboutViewModel(string product, string version)
        {
            ShowLicenseKeyWindowCommand = new CommandDelegate(ShowLicenseKeyWindow);
            Model = new AboutModel(product, version);
        }

        public ICommand ShowLicenseKeyWindowCommand { get; }

        public AboutModel Model { get; }

        private void ShowLicenseKeyWindow()
        {
            var vm = new LoginViewModel();
            WindowManager.CreateWindow<LoginWindow>(vm, true, false);
            vm.ShowModalWindow();
            // Runs only after the modal window closes, so bindings on Model re-read it once the
            // license window is done.
            OnPropertyChanged(nameof(Model));
        }
    }
}
