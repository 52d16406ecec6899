/*
 * Is the same settings dialog as the other version, with a chosen match type in place of an
 * exact-name flag. Edit clones the instance, validates the clone when the original has errors, and
 * shows it in a dialog. On the primary result it copies the values back and expands path variables
 * in the parameters. Save only validates. A static, once-built list of all match-type enum values
 * feeds the match type choice.
 */
using System;
using System.Collections.Immutable;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.WinUI.Commons.Controls;
using SelraTix.WinUI.Commons.Dialogs;
using GarvoMex.UI.Validation;
using static GarvoMex.AppDeployToolkit.V4.RemoveMsiUsingProductNameScript;
using GarvoMex.UI.Helpers;
using Microsoft.UI.Xaml.Controls;

namespace GarvoMex.UI.Upgrade;

partial class RemoveMsiUsingProductNameGeneralInfoViewModelV4 : ObservableValidatorExt
{
    private readonly IDialogManager _dialogManager;
    /// <summary>
    /// Built once per process from every defined enum value, in the enum's declared order. The
    /// immutable list can be shared by all instances.
    /// </summary>
    private static readonly ImmutableList<RemoveMsiUsingProductNameMatchType> NameMatchTypeList = ImmutableList.Create(Enum.GetValues<RemoveMsiUsingProductNameMatchType>().ToArray());


    [Required(ErrorMessage = "Product name is required.")]
    [NotifyDataErrorInfo]
    [ObservableProperty]
    [property: DataCardMetadata(Name = "Product name",
        Description = "The name of the application to uninstall. Performs a contains match on the application display name by default.")]
    private string _productName;

    /// <summary>
    /// ItemSource names NameMatchTypes as the choices, and IsEditable false limits input to those
    /// values. The type is nullable and not Required, so a null match type passes validation and is
    /// copied back as it is.
    /// </summary>
    [ObservableProperty]
    [property: DataCardMetadata(Name = "Match Type",
        Description = "Specifies the type of match to perform on the application name.",
        ItemSource = nameof(NameMatchTypes),
        IsEditable = false)]
    private RemoveMsiUsingProductNameMatchType? _nameMatchType;

    [ObservableProperty]
    [property: DataCardMetadata(Name = "Continue on error",
        Description = "Continue if an error occurred while trying to start the process.")]
    private bool _continueOnError;

    [ObservableProperty]
    [property: DataCardMetadata(Name = "Uninstall parameters",
        Description = "Adds to the default parameters specified in the PSADT configuration file.")]
    private string _parameters;

    public RemoveMsiUsingProductNameGeneralInfoViewModelV4(IDialogManager dialogManager)
    {
        _dialogManager = dialogManager;
    }


    /// <summary>
    /// Shares the dialog manager and copies all four values through their setters, so the dialog
    /// edits a separate object. Cancelling leaves this instance as it was.
    /// </summary>
    private RemoveMsiUsingProductNameGeneralInfoViewModelV4(RemoveMsiUsingProductNameGeneralInfoViewModelV4 self)
    {
        _dialogManager = self._dialogManager;
        ProductName = self.ProductName;
        NameMatchType = self.NameMatchType;
        ContinueOnError = self.ContinueOnError;
        Parameters = self.Parameters;
    }

    /// <summary>
    /// Static, so every instance exposes the same cached list as the data card's choice source.
    /// </summary>
    public static ImmutableList<RemoveMsiUsingProductNameMatchType> NameMatchTypes => NameMatchTypeList;

    public RemoveMsiUsingProductNameGeneralInfoViewModelV4 Clone()
    {
        return new(this);
    }

    [RelayCommand]
    private async Task Edit()
    {
        RemoveMsiUsingProductNameGeneralInfoViewModelV4 copy = Clone();
        // Clones of a model that has errors are validated fully, so the dialog opens already
        // showing those errors.
        if (HasErrors)
        {
            copy.Validate();
        }

        if (await _dialogManager.ShowDialogAsync(copy) == ContentDialogResult.Primary)
        {
            ProductName = copy.ProductName;
            NameMatchType = copy.NameMatchType;
            ContinueOnError = copy.ContinueOnError;
            // Path variables are expanded only in the parameters. The other three values are
            // copied back unchanged.
            Parameters = PSADTHelpers.ReplacePathVariables(copy.Parameters);
        }
    }

    [RelayCommand]
    private void Save()
    {
        // Returns nothing; later calls to Edit read the outcome through HasErrors.
        Validate();
    }
}
