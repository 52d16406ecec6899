/*
 * Edits a script step that removes an MSI by product code, exposing bindable fields that mirror
 * the wrapped IRemoveMsiUsingProductCodeScript and writing them back in DoCommit, where
 * UninstallParameters maps to Parameters. Name, version and product code can be prefilled from an
 * .msi file, either picked through the dialog manager by LoadMsi or dropped onto the view through
 * the IDropTarget members. Both routes end in PrefillUpgradeInfo, which reads the file's Property
 * table. Drag and drop accept exactly one path with an .msi extension. PostProcessEdit turns the
 * product code into an upper-case braced GUID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;

using SelraTix.Database;
using SelraTix.WinUI.Commons.Controls;
using SelraTix.WinUI.Commons.Dialogs;
using GarvoMex.UI.Validation;

using GarvoMex.AppDeployToolkit;
using GarvoMex.UI.DragAndDrop;
using GarvoMex.UI.Helpers;

using System.ComponentModel.DataAnnotations;

namespace GarvoMex.UI.Upgrade;

internal partial class RemoveMsiUsingProductCodeViewModel
    : BaseUpgradeActionViewModel<IRemoveMsiUsingProductCodeScript>,
    IDropTarget
{
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Name)), NotifyDataErrorInfo, Required(ErrorMessage = "Product name is required."), DataCardMetadata(Name = "Product name", Description = "Application name used for identification.")]
    public partial string ProductName { get; set; }

    [ObservableProperty, NotifyPropertyChangedFor(nameof(Name)), NotifyDataErrorInfo, Required(ErrorMessage = "Product version is required."), DataCardMetadata(Name = "Product version", Description = "Application version used for identification.")]
    public partial string ProductVersion { get; set; }

    /// <summary>
    /// Besides Required, ValidGuid checks the format; a change also refreshes Value, which shows
    /// the code.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Value)), NotifyDataErrorInfo, Required(ErrorMessage = "Product code is required."), ValidGuid(ErrorMessage = "Product code must be a valid GUID."), DataCardMetadata(Name = "Product code", Description = "GUID used for uninstallation.")]
    public partial string ProductCode { get; set; }

    [ObservableProperty, DataCardMetadata(Name = "Uninstall parameters", Description = "Adds to the default parameters specified in the PSADT configuration file.")]
    public partial string UninstallParameters { get; set; }

    [ObservableProperty, DataCardMetadata(Name = "Continue on error", Description = "Continue if an error occurred while trying to start the process.")]
    public partial bool ContinueOnError { get; set; }

    public RemoveMsiUsingProductCodeViewModel(UpgradeViewModel upgradeActions, IDialogManager dialogManager, IRemoveMsiUsingProductCodeScript upgradeAction) : base(upgradeActions, dialogManager, upgradeAction)
    {
        ProductName = upgradeAction.ProductName;
        ProductVersion = upgradeAction.ProductVersion;
        ProductCode = upgradeAction.ProductCode;
        UninstallParameters = upgradeAction.Parameters;
        ContinueOnError = upgradeAction.ContinueOnError;
    }

    private RemoveMsiUsingProductCodeViewModel(RemoveMsiUsingProductCodeViewModel self) : base(self)
    {
        ProductName = self.ProductName;
        ProductVersion = self.ProductVersion;
        ProductCode = self.ProductCode;
        UninstallParameters = self.UninstallParameters;
        ContinueOnError = self.ContinueOnError;
    }

    public override string Name => $"{ProductName} | {ProductVersion}";

    public override string Description => "Remove MSI using product code";

    public override string Value => ProductCode;

    /// <summary>
    /// Returns the concrete type through a covariant override; the copy constructor carries over
    /// the current field values.
    /// </summary>
    public override RemoveMsiUsingProductCodeViewModel Clone() => new(this);

    [RelayCommand]
    private async Task LoadMsi()
    {
        // The service comes from the global Ioc container, not from the dialogManager given to the
        // constructor.
        var dialogManager = Ioc.Default.GetService<IDialogManager>();

        var msiFile = await dialogManager.PickFile([".msi"]);
        // When PickFile returns null nothing is prefilled and the fields keep their values.
        if (msiFile == null)
            return;

        PrefillUpgradeInfo(msiFile.Path);
    }

    /// <summary>
    /// OnDrop handler implementation
    /// </summary>
    /// <param name="dragInfo">The <see cref="DragInfo"/> instance containing the drag data.</param>
    public void Drop(DragInfo dragInfo)
    {
        if (dragInfo.Data is IEnumerable<string> filePaths && IsFileAllowedForDrop(filePaths))
        {
            // The null-forgiving operator holds because IsFileAllowedForDrop has just confirmed
            // there is exactly one path.
            var filePath = filePaths.FirstOrDefault()!;
            PrefillUpgradeInfo(filePath);
        }
    }

    /// <summary>
    /// OnDragOver handler implementation
    /// </summary>
    /// <param name="dragInfo">The <see cref="DragInfo"/> instance containing the drag data.</param>
    public void DragOver(DragInfo dragInfo)
    {
        if (dragInfo.Data is IEnumerable<string> filePaths && IsFileAllowedForDrop(filePaths))
        {
            // Only an allowed drop sets Move; otherwise AcceptedOperation is left as it was.
            dragInfo.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Move;
        }
    }

    private void PrefillUpgradeInfo(string filePath)
    {
        // Opening happens before the try, so the CloseDatabase in the finally runs only once
        // OpenDatabase has returned; the reads between them go through the manager's GetDatabase.
        MsiDatabaseManager.OpenDatabase(filePath);
        try
        {
            MsiDataTable? propertyTable = MsiDatabaseManager.GetDatabase().FindTable("Property");
            // Each field takes the Value column of the single Property row with the matching key;
            // when the table or row is absent the ?. chain gives null, which overwrites any
            // earlier value and fails the Required check.
            this.ProductName = propertyTable?.FindRows().Where("Property", "ProductName").GetSingleResult()?["Value"].ValueAsString();
            this.ProductVersion = propertyTable?.FindRows().Where("Property", "ProductVersion").GetSingleResult()?["Value"].ValueAsString();
            this.ProductCode = propertyTable?.FindRows().Where("Property", "ProductCode").GetSingleResult()?["Value"].ValueAsString();
        }
        finally
        {
            MsiDatabaseManager.CloseDatabase();
        }
    }

    private bool IsFileAllowedForDrop(IEnumerable<string> filePaths)
    {
        // More than one path is rejected outright and an empty sequence fails the Any check, so
        // only a single path passes, and only when its extension is .msi in any letter case, such
        // as "Setup.MSI".
        if (filePaths.Count() > 1)
            return false;
            
        return filePaths.Any(path => 
            string.Equals(Path.GetExtension(path), ".msi", StringComparison.OrdinalIgnoreCase));
    }

    protected override void DoCommit()
    {
        PSADTUpgradeAction.ProductName = ProductName;
        PSADTUpgradeAction.ProductVersion = ProductVersion;
        PSADTUpgradeAction.ProductCode = ProductCode;
        PSADTUpgradeAction.Parameters = UninstallParameters;
        PSADTUpgradeAction.ContinueOnError = ContinueOnError;
    }

    protected override Task PostProcessEdit()
    {
        // Guid.Parse throws on text that is not a GUID; a valid
        // "b1c2d3e4-0000-0000-0000-000000000000" becomes "{B1C2D3E4-0000-0000-0000-000000000000}",
        // the braced "B" format in upper case.
        ProductCode = Guid.Parse(ProductCode).ToString("B").ToUpper();
        UninstallParameters = PSADTHelpers.ReplacePathVariables(UninstallParameters);
        return Task.CompletedTask;
    }
}
