/*
 * Holds the editable general settings for removing an MSI by product name: the product name, an
 * exact-match flag, a continue-on-error flag and extra uninstall parameters. Edit works on a clone
 * shown in a dialog and copies the values back only when the dialog's primary button is pressed.
 * Save runs validation on the live instance.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using GarvoMex.UI.Controls;
using GarvoMex.UI.DragAndDrop;
using GarvoMex.UI.Dialogs;
using GarvoMex.UI.Helpers;
using GarvoMex.AppDeployToolkit;
using GarvoMex.UI.Validation;
using Microsoft.UI.Xaml.Controls;
using System.Threading.Tasks;
using SelraTix.Database;
using System.ComponentModel.DataAnnotations;

namespace GarvoMex.UI.Upgrade;

internal partial class RemoveMsiUsingProductNameGeneralInfoViewModel : ObservableValidatorExt
{
    private readonly IDialogManager _dialogManager;

    /// <summary>
    /// Because of NotifyDataErrorInfo, the generated setter validates on every assignment, so a
    /// null or empty name is reported as an error as soon as it is set.
    /// </summary>
    [ObservableProperty]
    [NotifyDataErrorInfo]
    [property: DataCardMetadata(Name = "Product name", Description = "The name of the application to uninstall. Performs a contains match on the application display name by default.")]
    [Required(ErrorMessage = "Product name is required.")]
    private string _productName;

    [ObservableProperty]
    [property: DataCardMetadata(Name = "Exact name", Description = "Specifies that the named application must be matched using the exact name.")]
    private bool _exactName;

    [ObservableProperty]
    [property: DataCardMetadata(Name = "Continue on error", Description = "Continue if an error occurred while trying to start the process.")]
    private bool _continueOnError;

    [ObservableProperty]
    [property: DataCardMetadata(Name = "Uninstall parameters", Description = "Adds to the default parameters specified in the PSADT configuration file.")]
    private string _parameters;

    public RemoveMsiUsingProductNameGeneralInfoViewModel(IDialogManager dialogManager)
    {
        _dialogManager = dialogManager;
    }

    /// <summary>
    /// Copies the dialog manager and all four settings, so the dialog can edit the copy without
    /// touching this instance until the edit is accepted.
    /// </summary>
    [RequiresUnreferencedCode("The type of the current instance cannot be statically discovered.")]
    private RemoveMsiUsingProductNameGeneralInfoViewModel(RemoveMsiUsingProductNameGeneralInfoViewModel self)
    {
        _dialogManager = self._dialogManager;
        ProductName = self.ProductName;
        ExactName = self.ExactName;
        ContinueOnError = self.ContinueOnError;
        Parameters = self.Parameters;
    }

    [RequiresUnreferencedCode("The type of the current instance cannot be statically discovered.")]
    public RemoveMsiUsingProductNameGeneralInfoViewModel Clone()
    {
        return new(this);
    }

    [RelayCommand]
    [RequiresUnreferencedCode("The type of the current instance cannot be statically discovered.")]
    private async Task Edit()
    {
        RemoveMsiUsingProductNameGeneralInfoViewModel copy = Clone();
        // If this instance already shows errors, the copy is validated first so the dialog opens
        // with the same errors visible. Otherwise the copy starts with no error display.
        if (HasErrors)
        {
            copy.Validate();
        }
        if (await _dialogManager.ShowDialogAsync(copy) == ContentDialogResult.Primary)
        {
            ProductName = copy.ProductName;
            ExactName = copy.ExactName;
            ContinueOnError = copy.ContinueOnError;
            // Only the parameters are transformed on the way back, through ReplacePathVariables,
            // so the stored value can differ from what was typed. The other three settings are
            // copied as they are.
            Parameters = PSADTHelpers.ReplacePathVariables(copy.Parameters);
        }
    }

    [RelayCommand]
    [RequiresUnreferencedCode("The type of the current instance cannot be statically discovered.")]
    private void Save()
    {
        // Runs validation on the live instance, which updates HasErrors and the per-property
        // errors.
        Validate();
    }
}
