/*
 * Holds the settings for a step that uninstalls installer-based applications by product name, and
 * edits them through a dialog on a copy. Edit clones the instance, shows the clone, and copies
 * values back only when the primary button closes the dialog. Save only runs validation on the
 * live instance. The error state that Save leaves behind decides whether Edit validates the clone
 * up front.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.WinUI.Commons.Controls;
using SelraTix.WinUI.Commons.Dialogs;
using GarvoMex.UI.Validation;
using GarvoMex.UI.Helpers;
using Microsoft.UI.Xaml.Controls;

namespace GarvoMex.UI.Upgrade;

partial class RemoveMsiUsingProductNameGeneralInfoViewModelV3 : ObservableValidatorExt
{
    private readonly IDialogManager _dialogManager;


    /// <summary>
    /// Required with NotifyDataErrorInfo makes the generated ProductName setter validate each
    /// change, so a null, empty or whitespace-only name records an error.
    /// </summary>
    [Required(ErrorMessage = "Product name is required.")]
    [NotifyDataErrorInfo]
    [ObservableProperty]
    [property: DataCardMetadata(Name = "Product name",
        Description = "The name of the application to uninstall. Performs a contains match on the application display name by default.")]
    private string _productName;

    [ObservableProperty]
    [property: DataCardMetadata(Name = "Exact name",
        Description = "Specifies that the named application must be matched using the exact name.")]
    private bool _exactName;

    [ObservableProperty]
    [property: DataCardMetadata(Name = "Continue on error",
        Description = "Continue if an error occurred while trying to start the process.")]
    private bool _continueOnError;

    [ObservableProperty]
    [property: DataCardMetadata(Name = "Uninstall parameters",
        Description = "Adds to the default parameters specified in the PSADT configuration file.")]
    private string _parameters;

    public RemoveMsiUsingProductNameGeneralInfoViewModelV3(IDialogManager dialogManager)
    {
        _dialogManager = dialogManager;
    }


    /// <summary>
    /// The copy constructor sets the properties, not the fields, so the generated setters run and
    /// the clone's ProductName is validated as it is set. Cancelling the dialog leaves the original
    /// untouched.
    /// </summary>
    private RemoveMsiUsingProductNameGeneralInfoViewModelV3(RemoveMsiUsingProductNameGeneralInfoViewModelV3 self)
    {
        _dialogManager = self._dialogManager;
        ProductName = self.ProductName;
        ExactName = self.ExactName;
        ContinueOnError = self.ContinueOnError;
        Parameters = self.Parameters;
    }

    public RemoveMsiUsingProductNameGeneralInfoViewModelV3 Clone()
    {
        return new(this);
    }

    [RelayCommand]
    private async Task Edit()
    {
        RemoveMsiUsingProductNameGeneralInfoViewModelV3 copy = Clone();
        // Full validation runs only when the original already has errors, so the dialog opens
        // showing them.
        if (HasErrors)
        {
            copy.Validate();
        }

        if (await _dialogManager.ShowDialogAsync(copy) == ContentDialogResult.Primary)
        {
            ProductName = copy.ProductName;
            ExactName = copy.ExactName;
            ContinueOnError = copy.ContinueOnError;
            // Only the parameters have path variables expanded when copied back; any other dialog
            // result discards the clone.
            Parameters = PSADTHelpers.ReplacePathVariables(copy.Parameters);
        }
    }

    [RelayCommand]
    private void Save()
    {
        // Nothing is returned; the outcome is left in the error state that HasErrors reports.
        Validate();
    }
}
