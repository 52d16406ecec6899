/*
 * Handles licence activation. The user enters an e-mail address and, through a separate key
 * window, a licence key, and the key is checked against the licence manager each time either one
 * changes. IsValidLicense records whether the last check passed, and Activate does nothing until
 * it has. Activation writes the licence to the application data path, closes the window and
 * broadcasts LicenseActivatedEvent through the default weak-reference messenger. ErrorMessage
 * holds the single message shown to the user and drives IsErrorMessageVisible.
 */
using CommunityToolkit.Mvvm.Messaging;
using SelraTix.Commons;
using SelraTix.Licensing;
using SelraTix.Presentation;
using SelraTix.Tpw.Explorer;
using SelraTix.ViewModels;
using SelraTix.Views;
using BriroVex.Events;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace BriroVex.ViewModels
{
    public class LoginViewModel : WindowViewModel
    {
        private string _email;
        private string _licenseKey;
        private string _errorMessage;
        public LoginViewModel()
        {
            EnterLicenseCommand = new CommandDelegate(EnterLicense);
            ActivateCommand = new CommandDelegate(Activate);
            GetLicenseCommand = new CommandDelegate(GetLicense);
            // Shows the message from the licence manager's last validation attempt, if there is
            // one, so an earlier failure is visible when the window opens.
            ErrorMessage = DependencyManager.Find<LicenseManager>().LastValidationAttempt?.ValidationMsg;
        }

        public ICommand EnterLicenseCommand { get; }
        public ICommand ActivateCommand { get; }
        public ICommand GetLicenseCommand { get; }

        #region FIELDS
        private bool _isValidLicense;
        #endregion

        #region Properties
        #region Email
        /// <summary>
        /// Checked by Validate; an empty e-mail makes this message the first error.
        /// </summary>
        [PropertyValidator(nameof(Email), Validator = typeof(FieldRequiredValidator), Error = "Email is required")]
        public string Email
        {
            get { return _email; }
            set
            {
                SetProperty(ref _email, value);

                // The key is checked together with the e-mail, so changing the e-mail re-checks a
                // key that was already entered. Before a key exists, only the field is stored.
                if (_licenseKey.IsNotEmpty())
                { 
                    ValidateLicenseKey(_licenseKey); 
                }
            }
        }
        #endregion
        /// <summary>
        /// Read from the licence manager every time rather than stored here.
        /// </summary>
        public bool IsActivated => DependencyManager.Find<LicenseManager>().IsValid();
        public string ErrorMessage
        {
            get => _errorMessage;
            private set 
            { 
                SetProperty(ref _errorMessage, value);
                // IsErrorMessageVisible is computed from the message, so it has to be announced
                // whenever the message changes.
                OnPropertyChanged(nameof(IsErrorMessageVisible));
            }
        }
        public bool IsErrorMessageVisible
        {
            get => _errorMessage.IsNotEmpty();
        }
        public bool IsValidLicense
        {
            get => _isValidLicense;
            private set => SetProperty(ref _isValidLicense, value);
        }
        #endregion

        #region Methods
        public void Activate()
        {
            // Without a key that passed ValidateLicenseKey, the command does nothing.
            if (IsValidLicense)
            {
                // Field rules are checked once more. On failure the first error is shown and
                // activation stops.
                Validate();
                if (HasErrors)
                {
                    ErrorMessage = GetErrors().First();
                    return;
                }
                else
                {
                    ErrorMessage = null;
                }

                // IsActivated is announced only when the stored licence is valid afterwards, but
                // the window closes and LicenseActivatedEvent is sent in either case.
                if (ValidateAndCreate()) 
                { 
                    OnPropertyChanged(nameof(IsActivated)); 
                }

                this.CloseWindow();

                WeakReferenceMessenger.Default.Send(new LicenseActivatedEvent());
            }
        }

        public void GetLicense()
        {
            ExplorerWrapper.OpenWebExplorer("https://www.packager-vendor.example/pricing");
        }

        public void EnterLicense()
        {
            // The key window opens prefilled with the current key. An empty key on return leaves
            // the stored key and its state as they were.
            var viewModel = new LicenseKeyViewModel();
            // Created as non-modal here, then shown through ShowModalWindow before its key is
            // read.
            WindowManager.CreateWindow<LicenseKeyWindow>(viewModel, isModal: false);
            viewModel.LicenseKey = _licenseKey;
            viewModel.ShowModalWindow();

            if (viewModel.LicenseKey.IsNotEmpty())
            {
                _licenseKey = viewModel.LicenseKey;
                ValidateLicenseKey(_licenseKey);
            }
        }

        /// <summary>
        /// Field rules come first, and only when none fail is the key checked by the licence
        /// manager against the current e-mail. A result counts as valid only with both a licence
        /// object and status VALID; any other result shows its message. IsValidLicense is then true
        /// exactly when no message is left.
        /// </summary>
        private void ValidateLicenseKey(string keyToValidate)
        {
            Validate();
            if (HasErrors)
            {
                ErrorMessage = GetErrors().First();
            }
            else
            {
                var licenseResult = DependencyManager.Find<LicenseManager>().Validate(keyToValidate, Email);
                if (licenseResult.License is not null && licenseResult.Status == LicenseStatus.VALID)
                {
                    ErrorMessage = null;
                }
                else
                {
                    ErrorMessage = licenseResult.ValidationMsg;
                }

            }
            IsValidLicense = ErrorMessage.IsEmpty();
        }

        private bool ValidateAndCreate()
        {
            var licenseManager = DependencyManager.Find<LicenseManager>();
            // Checks the key again and stores the licence under the application data licence path.
            // Success is judged by the manager's state afterwards, not by this call.
            licenseManager.ValidateAndCreateLicense(_licenseKey, Email, DependencyManager.Find<MrpFilesAndDirectories>().AppDataLicensePath);

            return licenseManager.IsValid();
        }
        #endregion
    }
}
