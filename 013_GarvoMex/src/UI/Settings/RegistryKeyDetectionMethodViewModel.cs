/*
 * Holds the detection registry key path and checks that it is given and starts with HKLM. Edit
 * shows a dialog over a copy and writes the copy's key back only when the primary button is
 * chosen. The reset command asks for confirmation and then restores the default path.
 */
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.UI.Xaml.Controls;
using System.ComponentModel.DataAnnotations;
using SelraTix.WinUI.Commons.Dialogs;
using GarvoMex.UI.Validation;

namespace GarvoMex.UI.Settings;

[ObservableRecipient]
internal partial class RegistryKeyDetectionMethodViewModel
    : ObservableValidatorExt
{
    private readonly IDialogManager _dialogManager;

    /// <summary>
    /// Setting Key through its generated property re-runs these checks and also raises a change for
    /// IsDefaultKey.
    /// </summary>
    [Required(ErrorMessage = "Detection registry key is required.")]
    [StartsWithHKLM(ErrorMessage = "Detection registry key should begin with HKLM.")]
    [ObservableProperty]
    [NotifyDataErrorInfo][NotifyPropertyChangedFor(nameof(IsDefaultKey))] 
    private string? _key;
        
    public RegistryKeyDetectionMethodViewModel(MwAppSettings mwAppSettings, IDialogManager dialogManager)
    {
        _dialogManager = dialogManager;
        _key = mwAppSettings.DetectionRegistryKeyPath!;
    }

    private const string DefaultDetectionRegistryKeyPath = "HKLM\\SOFTWARE\\InstalledApps";
    public bool IsDefaultKey => Key == DefaultDetectionRegistryKeyPath;
    
    /// <summary>
    /// Copies the fields directly, bypassing the generated setter, so the copy has no validation
    /// results until Validate is called on it.
    /// </summary>
    private RegistryKeyDetectionMethodViewModel(RegistryKeyDetectionMethodViewModel self)
    {
        _dialogManager = self._dialogManager;
        _key = self._key;
    }
    
    [RelayCommand]
    private async Task Edit()
    {
        // Editing a copy leaves Key unchanged if the dialog is not confirmed.
        var copy = new RegistryKeyDetectionMethodViewModel(this);
        copy.Validate();
        var result = await _dialogManager.ShowDialogAsync(copy);
        if (result == ContentDialogResult.Primary)
            Key = copy.Key;

    }
    
    [RelayCommand]
    private async Task ResetDetectionKeyPath()
    {
        var result = await _dialogManager.ShowDialogAsync(
            "Reset detection registry key path",
            "Are you sure you want to reset the detection registry key path to default value - \"HKLM\\SOFTWARE\\InstalledApps\"?",
            "Yes",
            "No"
        );
        if (result == ContentDialogResult.Primary)
            Key = DefaultDetectionRegistryKeyPath;
    }
}
