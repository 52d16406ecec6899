/*
 * Wraps the three signing methods (Trusted Signing, certificate thumbprint, certificate file) for
 * one settings card and manages editing them. The constructor builds the method list from the
 * shared SigningSettings and preselects the saved method. Edit shows a deep copy in a dialog, and
 * only a Primary result copies the edited state back and writes it to SigningSettings. Saving
 * happens in a fixed order: the method's own fields, then the selected method's config name, then
 * Save.
 */
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.Commons.Config;
using SelraTix.Licensing;
using SelraTix.Logging;
using SelraTix.Package;
using SelraTix.Package.Helpers;
using SelraTix.Signature;
using SelraTix.WinUI.Commons.Controls;
using SelraTix.WinUI.Commons.Dialogs;
using GarvoMex.UI.Validation;
using Microsoft.UI.Xaml.Controls;

namespace GarvoMex.UI.DigitalSignature;

[DataCardMetadata(EditDialogWidth = 600)]
internal partial class DigitalSignatureViewModel : ObservableValidatorExt
{
    private readonly SigningSettings _signingSettings;
    private readonly IDialogManager _dialogManager;
    private readonly LicenseManager _licenseManager;

    [ObservableProperty]
    [NotifyDataErrorInfo]
    [Valid]
    [property: DataCardMetadata(Name = "Signing preference", Description = "Method used to digitally sign toolkit files.", IsEditable = false, Unwrap = true, ItemSource = nameof(SigningMethods), DisplayMemberPath = nameof(ISigningMethodViewModel.DisplayName))]
    private ISigningMethodViewModel _selectedSigningMethod;

    [ObservableProperty]
    private ObservableCollection<ISigningMethodViewModel> _signingMethods;

    public DigitalSignatureViewModel(SigningSettings signingSettings, IDialogManager dialogManager, LicenseManager licenseManager)
    {
        _signingSettings = signingSettings;
        _dialogManager = dialogManager;
        _licenseManager = licenseManager;
        _signingMethods =
        [
            new TrustedSigningViewModel(signingSettings),
            new CertificateThumbprintViewModel(signingSettings),
            new CertificateFileViewModel(signingSettings, dialogManager)
        ];

        // Matches the stored SelectedSigningMethod against each ConfigName; an unknown or empty
        // stored value falls back to the first entry, Trusted Signing.
        _selectedSigningMethod = _signingMethods.FirstOrDefault(sm => sm.ConfigName == signingSettings.SelectedSigningMethod) ?? _signingMethods.First();
    }

    /// Clone constructor
    private DigitalSignatureViewModel(DigitalSignatureViewModel self)
    {
        _signingMethods = self.SigningMethods;
        _dialogManager = self._dialogManager;

        ObservableCollection<ISigningMethodViewModel> signingMethods = [];
        foreach (ISigningMethodViewModel signingMethod in self._signingMethods.Select(sm => sm.Clone()))
        {
            signingMethods.Add(signingMethod);
        }

        _signingMethods = signingMethods;
        // Each Clone keeps its concrete type, so the runtime type is enough to find the copied
        // counterpart of the current selection.
        _selectedSigningMethod = _signingMethods.First(sm => sm.GetType() == self.SelectedSigningMethod.GetType());
    }

    public bool IsLicensed => _licenseManager.GetLicense() != null;

    [RelayCommand]
    private async Task Edit(bool? validate)
    {
        // The dialog edits a copy, so cancelling or closing it leaves this instance and its method
        // view models unchanged.
        DigitalSignatureViewModel clone = new(this);
        if (validate == true)
        {
            // With validate set to true, errors show as soon as the dialog opens, not only after
            // the user edits a field.
            clone.Validate();
        }
        if (await _dialogManager.ShowDialogAsync(clone) == ContentDialogResult.Primary)
        {
            // The clone's collection is taken as a whole so that the selected method is an
            // instance from the same list.
            SigningMethods = clone.SigningMethods;
            SelectedSigningMethod = clone.SelectedSigningMethod;
            // The method writes its own fields and the timestamp server first; the selection name
            // and Save follow, so the persisted settings are complete.
            SelectedSigningMethod.SaveToSettings();
            _signingSettings.SelectedSigningMethod = SelectedSigningMethod.ConfigName;
            _signingSettings.Save();
        }
    }

    [RelayCommand]
    private void Save()
    {
        Validate();
    }
}
