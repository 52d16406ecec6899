/*
 * Edits a script step that removes a product by running an executable with arguments, exposing
 * five bindable fields that mirror the wrapped IRemoveExeUsingCommandLineScript. The public
 * constructor loads the fields from the script, and DoCommit writes them back, mapping Arguments
 * to Parameters and FullPathToUninstallExe to UninstallExePath. Clone copies the current field
 * values into a new instance through a private constructor, so edits to the copy leave this
 * instance's fields alone. PostProcessEdit rewrites the path and arguments through
 * PSADTHelpers.ReplacePathVariables.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SelraTix.WinUI.Commons.Controls;
using SelraTix.WinUI.Commons.Dialogs;
using GarvoMex.UI.Validation;
using GarvoMex.AppDeployToolkit;
using GarvoMex.UI.Helpers;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;

namespace GarvoMex.UI.Upgrade;

internal partial class RemoveExeUsingCommandLineViewModel
    : BaseUpgradeActionViewModel<IRemoveExeUsingCommandLineScript>
{
    /// <summary>
    /// Changing ProductName or ProductVersion also raises change notification for Name, and
    /// NotifyDataErrorInfo makes the setter run the Required check.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Name)), NotifyDataErrorInfo, Required(ErrorMessage = "Product name is required."), DataCardMetadata(Name = "Product name", Description = "Application name used for identification.")]
    public partial string ProductName { get; set; }

    [ObservableProperty, NotifyPropertyChangedFor(nameof(Name)), NotifyDataErrorInfo, Required(ErrorMessage = "Product version is required."), DataCardMetadata(Name = "Product version", Description = "Application version used for identification.")]
    public partial string ProductVersion { get; set; }

    /// <summary>
    /// Setting the path also refreshes Value, which shows the path; besides Required, ValidPath
    /// checks its syntax.
    /// </summary>
    [ObservableProperty, NotifyDataErrorInfo, NotifyPropertyChangedFor(nameof(Value)), Required(ErrorMessage = "Full path to uninstall EXE is required."), ValidPath(ErrorMessage = "Invalid file path syntax."), DataCardMetadata(Name = "Full path to uninstall EXE", Description = "File path to executable used for uninstallation.", SanitizeInput = "\"")]
    public partial string FullPathToUninstallExe { get; set; }

    [ObservableProperty, DataCardMetadata(Name = "Arguments", Description = "Arguments to be passed to the executable.")]
    public partial string Arguments { get; set; }

    [ObservableProperty, DataCardMetadata(Name = "Continue on error", Description = "Continue if an error occurred while trying to start the process.")]
    public partial bool ContinueOnError { get; set; }

    public RemoveExeUsingCommandLineViewModel(UpgradeViewModel upgradeActions, IDialogManager dialogManager, IRemoveExeUsingCommandLineScript upgradeAction) : base(upgradeActions, dialogManager, upgradeAction)
    {
        ProductName = upgradeAction.ProductName;
        ProductVersion = upgradeAction.ProductVersion;
        FullPathToUninstallExe = upgradeAction.UninstallExePath;
        Arguments = upgradeAction.Parameters;
        ContinueOnError = upgradeAction.ContinueOnError;
    }

    /// <summary>
    /// Copy constructor behind Clone; it reads this view model's current, possibly uncommitted
    /// values rather than the script's.
    /// </summary>
    private RemoveExeUsingCommandLineViewModel(RemoveExeUsingCommandLineViewModel self) : base(self)
    {
        ProductName = self.ProductName;
        ProductVersion = self.ProductVersion;
        FullPathToUninstallExe = self.FullPathToUninstallExe;
        Arguments = self.Arguments;
        ContinueOnError = self.ContinueOnError;
    }

    /// <summary>
    /// For ProductName "App" and ProductVersion "2.0" this gives "App | 2.0"; null parts
    /// interpolate as empty text, giving " | ".
    /// </summary>
    public override string Name => $"{ProductName} | {ProductVersion}";

    public override string Description => "Remove EXE using command line";

    public override string Value => FullPathToUninstallExe;

    public override BaseUpgradeActionViewModel Clone() => new RemoveExeUsingCommandLineViewModel(this);

    protected override void DoCommit()
    {
        PSADTUpgradeAction.ProductName = ProductName;
        PSADTUpgradeAction.ProductVersion = ProductVersion;
        PSADTUpgradeAction.UninstallExePath = FullPathToUninstallExe;
        PSADTUpgradeAction.Parameters = Arguments;
        PSADTUpgradeAction.ContinueOnError = ContinueOnError;
    }

    protected override Task PostProcessEdit()
    {
        // Path and arguments go through the same variable replacement; the returned task is
        // already complete, so no asynchronous work is done.
        FullPathToUninstallExe = PSADTHelpers.ReplacePathVariables(FullPathToUninstallExe);
        Arguments = PSADTHelpers.ReplacePathVariables(Arguments);
        return Task.CompletedTask;
    }
}
