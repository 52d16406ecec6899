/*
 * Backs the license activation dialog. It pre-fills email and key from the license manager's last
 * successful validation and checks both fields through data annotations. Activating asks the
 * manager to validate and create the license file at the path from app settings. It then sends a
 * LicenseActivatedMessage over the default weak-reference messenger.
 */
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SelraTix.Commons;
using SelraTix.Licensing;
using GarvoMex.UI.Validation;

namespace GarvoMex.UI.Settings;

[ObservableRecipient]
public partial class ActivateLicenseDialogViewModel : ObservableValidatorExt
{
    private readonly LicenseManager _licenseManager;
    private readonly MwAppSettings _mwAppSettings;

    public ActivateLicenseDialogViewModel(LicenseManager licenseManager, MwAppSettings mwAppSettings)
    {
        _licenseManager = licenseManager;
        _mwAppSettings = mwAppSettings;

        var lastValidation = licenseManager.LastSuccessfulValidationAttempt;
        // Only pre-fills when that attempt carried a license; setting the backing fields directly
        // skips change notification and validation during construction.
        if (lastValidation is { License: not null })
        {
            _email = lastValidation.License.Email;
            _licenseKey = lastValidation.LicenseKey;
        }

        // The key is checked against the email, so editing the email rechecks an entered key; an
        // empty key stays unvalidated.
        PropertyChanged += (o, e) =>
        {
            if (e.PropertyName == nameof(Email) && LicenseKey.IsNotEmpty())
            {
                ValidateProperty(LicenseKey, nameof(LicenseKey));
            }
        };

        Messenger = WeakReferenceMessenger.Default;
    }

    [Required(ErrorMessage = "Email is required.")]
    [ObservableProperty] [NotifyDataErrorInfo] [NotifyCanExecuteChangedFor(nameof(ActivateCommand))]
    private string _email;

    [Required(ErrorMessage = "License key is required.")]
    [CustomValidation(typeof(ActivateLicenseDialogViewModel), nameof(ValidateLicenseKey))]
    [ObservableProperty] [NotifyDataErrorInfo] [NotifyCanExecuteChangedFor(nameof(ActivateCommand))]
    private string _licenseKey;

    public static ValidationResult ValidateLicenseKey(string? licenseKey, ValidationContext context)
    {
        // Casts the validated object back to this view model to reach its license manager and
        // current email; only VALID passes, otherwise the manager's message becomes the error.
        var obj = (ActivateLicenseDialogViewModel) context.ObjectInstance;

        var result = obj._licenseManager.Validate(licenseKey, obj.Email);
        if (result.Status == LicenseStatus.VALID)
        {
            return ValidationResult.Success!;
        }

        return new ValidationResult(result.ValidationMsg);
    }

    [RelayCommand(CanExecute = nameof(CanActivate))]
    private void Activate()
    {
        // Reruns every property rule so nothing stale slips through before the file is created.
        Validate();
        if (HasErrors)
        {
            return;
        }

        _licenseManager.ValidateAndCreateLicense(LicenseKey, Email, _mwAppSettings.UserLicenseFile);

        Messenger.Send(new LicenseActivatedMessage());
    }

    private bool CanActivate()
    {
        return !HasErrors &&
            Email.IsNotEmpty() &&
            LicenseKey.IsNotEmpty();
    }
}
