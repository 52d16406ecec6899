/*
 * The v4 "remove MSI using product name" upgrade action (Uninstall-ADTApplication): the general
 * info (name, name match type, parameters), the filters (simple list or a filter script) and the
 * MSI drop / load that fills the product name. Built like the v3 one.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.Database;
using SelraTix.WinUI.Commons.Dialogs;
using GarvoMex.UI.Validation;
using GarvoMex.AppDeployToolkit.V4;
using GarvoMex.UI.DragAndDrop;
using GarvoMex.UI.PowerShell;

namespace GarvoMex.UI.Upgrade;

internal partial class RemoveMsiUsingProductNameViewModelV4 : BaseUpgradeActionViewModel<IRemoveMsiUsingProductNameScript>,
    IDropTarget
{
    /// <summary>
    /// The two child view models hold all edited values; DoCommit reads them back into the wrapped
    /// action.
    /// </summary>
    [Valid] [ObservableProperty] private RemoveMsiUsingProductNameGeneralInfoViewModelV4 _generalInfo;
    [Valid] [ObservableProperty] private RemoveMsiUsingProductNameFiltersViewModelV4 _filters;

    public RemoveMsiUsingProductNameViewModelV4(UpgradeViewModel upgradeActions, IDialogManager dialogManager,
        IRemoveMsiUsingProductNameScript upgradeAction, PowerShellEditorWorkspaceViewModel powerShellEditorWorkspaceViewModel)
        : base(upgradeActions, dialogManager, upgradeAction)
    {
        // Built from the wrapped action's current values; the initializer sets them after the
        // child is constructed.
        _generalInfo = new RemoveMsiUsingProductNameGeneralInfoViewModelV4(dialogManager)
        {
            ProductName = upgradeAction.ProductName,
            NameMatchType = upgradeAction.NameMatchType,
            ContinueOnError = upgradeAction.ContinueOnError,
            Parameters = upgradeAction.Parameters
        };

        // Each script filter becomes a filter view model, with its match type turned into a string
        // (a null match type stays null). HasUnsavedChanges is set last, so the new child starts
        // clean after the other values are assigned.
        _filters = new RemoveMsiUsingProductNameFiltersViewModelV4(dialogManager, powerShellEditorWorkspaceViewModel)
        {
            Header = "Filter applications",
            Description = "Filter applications to uninstall",
            Filters = new ObservableCollection<RemoveMsiUsingProductNameFilterViewModelV4>(
                upgradeAction.Filters.Select(filter => new RemoveMsiUsingProductNameFilterViewModelV4
                {
                    Property = filter.Property,
                    MatchType = filter.MatchType?.ToString(),
                    Value = filter.Value
                })),
            FiltersText = upgradeAction.FiltersText,
            FiltersEditingMode = upgradeAction.FiltersEditingMode,
            HasUnsavedChanges = false
        };

        // Subscribes only after both children exist, since the handlers are attached to them.
        Subscribe();
    }

    /// <summary>
    /// The base copy keeps the same wrapped action and the unsaved flag; the children are cloned so
    /// that dialog edits don't reach the original's children, and the handlers are attached again
    /// because they belong to the new children.
    /// </summary>
    private RemoveMsiUsingProductNameViewModelV4(RemoveMsiUsingProductNameViewModelV4 self) : base(self)
    {
        _generalInfo = self.GeneralInfo.Clone();
        _filters = self.Filters.Clone();

        Subscribe();
    }

    private void Subscribe()
    {
        // Any change in either child marks this action as unsaved.
        GeneralInfo.PropertyChanged += ChildViewModel_PropertyChanged;
        Filters.PropertyChanged += ChildViewModel_PropertyChanged;

        SubscribeToChildErrorsChangedEvents();
    }

    public override string Name => GeneralInfo.ProductName ?? "";

    public override string Description => "Remove MSI using product name";

    public override string Value => string.Empty;

    public override BaseUpgradeActionViewModel Clone() => new RemoveMsiUsingProductNameViewModelV4(this);

    /// <summary>
    /// Accepts only a single .msi file and fills the product name from it.
    /// </summary>
    public void Drop(DragInfo dragInfo)
    {
        if (dragInfo.Data is IEnumerable<string> filePaths && IsFileAllowedForDrop(filePaths))
        {
            PrefillUpgradeInfo(filePaths.First());
        }
    }

    public void DragOver(DragInfo dragInfo)
    {
        if (dragInfo.Data is IEnumerable<string> filePaths && IsFileAllowedForDrop(filePaths))
        {
            // Left unset for other data, so other drops are not offered a Move.
            dragInfo.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Move;
        }
    }

    /// <summary>
    /// Copies the children's values into the wrapped action; the base Commit then clears this view
    /// model's own flag.
    /// </summary>
    protected override void DoCommit()
    {
        PSADTUpgradeAction.ProductName = GeneralInfo.ProductName;
        PSADTUpgradeAction.NameMatchType = GeneralInfo.NameMatchType;
        PSADTUpgradeAction.ContinueOnError = GeneralInfo.ContinueOnError;
        PSADTUpgradeAction.Parameters = GeneralInfo.Parameters;
        PSADTUpgradeAction.FiltersEditingMode = Filters.FiltersEditingMode;
        PSADTUpgradeAction.FiltersText = Filters.FiltersText;
        // A new list is built on each commit. A match type that doesn't parse as the enum,
        // including a null one, becomes null, which mirrors the null-to-null mapping in the
        // constructor.
        PSADTUpgradeAction.Filters = Filters.Filters.Select(filter => new RemoveMsiUsingProductNameFilterScript
        {
            Property = filter.Property,
            MatchType = Enum.TryParse(filter.MatchType, out RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterMatchType result) ? result : null,
            Value = filter.Value
        }).ToList();

        // The filters child keeps its own flag, so it is cleared here as well.
        Filters.HasUnsavedChanges = false;
    }

    [RelayCommand]
    private async Task LoadMsi()
    {
        // The picker only offers .msi files; a cancelled pick returns null and nothing changes.
        var file = await DialogManager.PickFile([".msi"]);
        if (file is not null)
        {
            PrefillUpgradeInfo(file.Path);
        }
    }

    private void ChildViewModel_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Changes of HasErrors alone are not edits, so validation doesn't mark the action unsaved.
        if (e.PropertyName is "HasErrors")
        {
            return;
        }
        HasUnsavedChanges = true;
        // Lets the page's leave check see the new unsaved state.
        UpgradeActions.NavigatingFromCommand.NotifyCanExecuteChanged();
    }

    private void PrefillUpgradeInfo(string filePath)
    {
        // Opens the file through the shared database manager; the finally block closes it even
        // when the lookup throws.
        MsiDatabaseManager.OpenDatabase(filePath);
        try
        {
            // Reads the ProductName row of the Property table. When the table is missing, the
            // chain yields null and the product name is set to null.
            var productNameRow = MsiDatabaseManager.GetDatabase().FindTable("Property")?.FindRows().Where("Property", "ProductName").GetSingleResult();
            GeneralInfo.ProductName = productNameRow?["Value"]!.ValueAsString()!;
        }
        finally
        {
            MsiDatabaseManager.CloseDatabase();
        }
    }

    /// <summary>
    /// Example: ["a.msi"] and ["A.MSI"] pass, while ["a.msi", "b.msi"] and ["a.exe"] fail.
    /// </summary>
    private static bool IsFileAllowedForDrop(IEnumerable<string> filePaths) =>
        filePaths.Count() == 1 && filePaths.All(path => Path.GetExtension(path).Equals(".msi", StringComparison.OrdinalIgnoreCase));
}
