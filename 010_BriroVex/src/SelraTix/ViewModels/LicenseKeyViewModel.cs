/*
 * The window where a licence key is pasted. The key is kept only when the user confirms it;
 * closing the window otherwise leaves LicenseKey empty, so the caller keeps its own key.
 */
using System.Windows.Input;
using SelraTix.Presentation;

namespace SelraTix.ViewModels
{
    public class LicenseKeyViewModel : WindowViewModel
    {
        private string _licenseKey;
        private bool _confirmed;

        public LicenseKeyViewModel()
        {
            ConfirmCommand = new CommandDelegate(() =>
            {
                _confirmed = true;
                CloseWindow();
            });
        }

        public ICommand ConfirmCommand { get; }

        public string LicenseKey
        {
            get => _licenseKey;
            set => SetProperty(ref _licenseKey, value);
        }

        public override void OnWindowClosing()
        {
            if (!_confirmed)
            {
                LicenseKey = null;
            }
        }
    }
}
