/*
 * Backs the digital signature page and signs project files, both on demand and after each project
 * save. It owns a DigitalSignatureViewModel that holds the chosen signing method, and it writes
 * the sign-on-save switch straight to SigningSettings. As a project action processor it reacts to
 * saves. Both paths validate the signing method first. The Sign command then makes sure the
 * project is saved, filters the project's signables down to files that exist and are not yet
 * trusted, and runs the selected method inside a progress dialog.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SelraTix.Licensing;
using SelraTix.Signature;
using SelraTix.WinTrust;
using SelraTix.WinUI.Commons.Dialogs;
using GarvoMex.UI.Help;
using GarvoMex.UI.MainMenu;
using GarvoMex.UI.Progress;
using Microsoft.UI.Xaml.Controls;

namespace GarvoMex.UI.DigitalSignature;

internal partial class DigitalSignaturePageViewModel : ObservableRecipient, IAsyncProjectActionProcessor
{
    [ObservableProperty]
    private bool _signAllFiles;
    [ObservableProperty]
    private bool _signOnSave;

    private readonly SigningSettings _signingSettings;
    private readonly IDialogManager _dialogManager;
    private readonly LicenseManager _licenseManager;
    private readonly DigitalSignatureViewModel _digitalSignature;
    private readonly IAppDeployToolkitProjectManager _appDeployToolkitProjectManager;

    public DigitalSignaturePageViewModel(SigningSettings signingSettings, IDialogManager dialogManager, LicenseManager licenseManager, IAppDeployToolkitProjectManager appDeployToolkitProjectManager)
    {
        _signingSettings = signingSettings;
        _dialogManager = dialogManager;
        _licenseManager = licenseManager;
        _appDeployToolkitProjectManager = appDeployToolkitProjectManager;
        _digitalSignature = new DigitalSignatureViewModel(signingSettings, dialogManager, licenseManager);
        // Assigned to the field, not the property, so OnSignOnSaveChanged does not write settings
        // back during construction; a missing setting means off.
        _signOnSave = signingSettings.SignOnSaveMW.GetValueOrDefault();
    }

    public DigitalSignatureViewModel DigitalSignature => _digitalSignature;

    public bool IsLicensed => _licenseManager.GetLicense() != null;

    public async Task ProcessAsync(ProjectActionProcessorArgs args)
    {
        // Only a save, with sign-on-save enabled and a license present, triggers signing; every
        // other action is ignored.
        if (args.Action == ProjectAction.Saved && SignOnSave && IsLicensed)
        {
            DigitalSignature.Validate();
            if (DigitalSignature.HasErrors)
            {
                Messenger.Send(new RequestMainMenuNavigationMessage(MainMenuPageItemId.DigitalSignature));
                await DigitalSignature.EditCommand.ExecuteAsync(true);
                if (DigitalSignature.HasErrors)
                {
                    return;
                }
            }
            await Sign();
        }
    }

    public int Order(ProjectActionProcessorArgs args)
    {
        // Returns the largest int for every action, whatever the args.
        return int.MaxValue;
    }

    [RelayCommand]
    private async Task ShowGetProLicenseDialog()
    {
        await _dialogManager.ShowDialogAsync(new ProFeatureDialogViewModel(ProFeatureDialogViewModel.ProFeature.DigitalSignature));
    }

    [RelayCommand]
    private async Task Sign()
    {
        DigitalSignature.Validate();
        if (DigitalSignature.HasErrors)
        {
            return;
        }

        // Signing reads the project's files from disk, so a draft or modified project has to be
        // saved first; any answer other than Yes aborts.
        if (_appDeployToolkitProjectManager.GetProject().IsDraft || _appDeployToolkitProjectManager.IsModified())
        {
            if (await _dialogManager.ShowDialogAsync(string.Empty, "Project must be saved before digitally signing files. Do you want to save your changes?", "Yes", "Cancel") != ContentDialogResult.Primary)
            {
                return;
            }

            await _appDeployToolkitProjectManager.Save();
            if (SignOnSave)
            {
                // Sign on save so project/file saving will sign it on save
                return;
            }
        }

        ProgressDialogViewModel progressDialog = new(pc =>
        {
            pc.SetMessage("Preparing to sign files...");
            pc.AsIndeterminate(true);

            string projectPath = _appDeployToolkitProjectManager.GetProject().Path!;
            // E.g. of three signables, one missing on disk, one already trusted and one unsigned,
            // only the unsigned one is passed on; if the trust check throws, the file is signed
            // anyway.
            List<string> filesToSign = _appDeployToolkitProjectManager.GetProject().FilesAndFolders.Signables.Where(signable =>
            {
                string path = Path.Combine(projectPath, signable);
                if (!File.Exists(path))
                {
                    return false;
                }

                try
                {
                    return !WinTrustVerifier.IsTrusted(path);
                }
                catch
                {
                    return true;
                }
            }).ToList();

            DigitalSignature.SelectedSigningMethod.Sign(projectPath, filesToSign, pc);
        });
        await _dialogManager.ShowProgressDialogAsync(progressDialog);
    }

    /// <summary>
    /// Writes settings on every toggle, so the choice persists without a separate save step.
    /// </summary>
    partial void OnSignOnSaveChanged(bool value)
    {
        _signingSettings.SignOnSaveMW = value;
        _signingSettings.Save();
    }
}
