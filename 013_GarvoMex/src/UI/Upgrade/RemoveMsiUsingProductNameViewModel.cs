/*
 * Edits an upgrade action that removes an installed MSI by product name. It splits the action into
 * a general-info child and two filter-list children, one for included applications and one for
 * excluded ones. Each constructor builds the three children, hooks their PropertyChanged events so
 * any edit marks this view model as unsaved, and hooks their error events. The product name can be
 * prefilled by picking or dropping a single .msi file and reading its Property table. DoCommit
 * writes the children's values back into the wrapped script object and clears the unsaved flags.
 */
using SelraTix.Database;
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using CommunityToolkit.Mvvm.Input;
using GarvoMex.UI.DragAndDrop;
using GarvoMex.UI.Dialogs;
using GarvoMex.AppDeployToolkit;
using GarvoMex.UI.Validation;
using Microsoft.UI.Xaml.Controls;
using System.Linq;
using System.Threading.Tasks;

namespace GarvoMex.UI.Upgrade;

internal partial class RemoveMsiUsingProductNameViewModel : BaseUpgradeActionViewModel<RemoveMsiUsingProductNameScript>, IDropTarget
{
    private readonly IDialogManager _dialogManager;

    [ObservableProperty]
    [Valid]
    private RemoveMsiUsingProductNameGeneralInfoViewModel _generalInfo;

    [ObservableProperty]
    [Valid]
    private RemoveMsiUsingProductNameFiltersViewModel _includedApplications;

    [ObservableProperty]
    [Valid]
    private RemoveMsiUsingProductNameFiltersViewModel _excludedApplications;

    /// <summary>
    /// Used for a brand-new action: the base class gets a fresh script object, and every child
    /// starts empty.
    /// </summary>
    [RequiresUnreferencedCode("The type of the current instance cannot be statically discovered.")]
    public RemoveMsiUsingProductNameViewModel(UpgradeViewModel upgradeActions, IDialogManager dialogManager) : base(upgradeActions, dialogManager, new RemoveMsiUsingProductNameScript())
    {
        _dialogManager = dialogManager;

        _generalInfo = new(_dialogManager);

        // Both filter children start with empty collections; only their titles and descriptions
        // tell them apart.
        _includedApplications = new(
            _dialogManager,
            "Filter applications",
            "Filter Applications to include for uninstallation",
            new()
        );
        _excludedApplications = new(
            _dialogManager,
            "Exclude applications",
            "Filter Applications to exclude from uninstallation",
            new()
        );

        // Subscribe to the prop changed events of the child view models
        _generalInfo.PropertyChanged += ChildViewModel_PropertyChanged;
        _includedApplications.PropertyChanged += ChildViewModel_PropertyChanged;
        _excludedApplications.PropertyChanged += ChildViewModel_PropertyChanged;

        // Subscribe to the ErrorsChanged events of the child view models
        SubscribeToChildErrorsChangedEvents();
    }

    /// <summary>
    /// Used for an existing action: the general settings are copied from the script, and each
    /// stored filter is mapped to a new filter view model.
    /// </summary>
    [RequiresUnreferencedCode("The type of the current instance cannot be statically discovered.")]
    public RemoveMsiUsingProductNameViewModel(UpgradeViewModel upgradeActions, IDialogManager dialogManager, RemoveMsiUsingProductNameScript upgradeAction) : base(upgradeActions, dialogManager, upgradeAction)
    {
        _dialogManager = dialogManager;

        _generalInfo = new(_dialogManager)
        {
            ProductName = upgradeAction.ProductName,
            ExactName = upgradeAction.Exact,
            ContinueOnError = upgradeAction.ContinueOnError,
            Parameters = upgradeAction.Parameters
        };

        _includedApplications = new(
            _dialogManager,
            "Filter applications",
            "Filter Applications to include for uninstallation",
            new(upgradeAction.IncludedApplications.Select(app => new RemoveMsiUsingProductNameFilterViewModel
            {
                Property = app.Property,
                MatchType = app.MatchType,
                Value = app.Value
            }))
        );

        _excludedApplications = new(
            _dialogManager,
            "Exclude applications",
            "Filter Applications to exclude from uninstallation",
            new(upgradeAction.ExcludedApplications.Select(app => new RemoveMsiUsingProductNameFilterViewModel
            {
                Property = app.Property,
                MatchType = app.MatchType,
                Value = app.Value
            }))
        );

        // Subscribe to the prop changed events of the child view models
        _generalInfo.PropertyChanged += ChildViewModel_PropertyChanged;
        _includedApplications.PropertyChanged += ChildViewModel_PropertyChanged;
        _excludedApplications.PropertyChanged += ChildViewModel_PropertyChanged;

        // Subscribe to the ErrorsChanged events of the child view models
        SubscribeToChildErrorsChangedEvents();
    }

    /// <summary>
    /// The children are cloned rather than shared, so edits on the copy never reach the original.
    /// The handlers are attached again because the clones are new objects with no subscribers.
    /// </summary>
    [RequiresUnreferencedCode("The type of the current instance cannot be statically discovered.")]
    private RemoveMsiUsingProductNameViewModel(RemoveMsiUsingProductNameViewModel self) : base(self)
    {
        _dialogManager = self._dialogManager;

        _generalInfo = self._generalInfo.Clone();
        _includedApplications = self._includedApplications.Clone();
        _excludedApplications = self._excludedApplications.Clone();

        // Subscribe to the prop changed events of the child view models
        _generalInfo.PropertyChanged += ChildViewModel_PropertyChanged;
        _includedApplications.PropertyChanged += ChildViewModel_PropertyChanged;
        _excludedApplications.PropertyChanged += ChildViewModel_PropertyChanged;

        // Subscribe to the ErrorsChanged events of the child view models
        SubscribeToChildErrorsChangedEvents();
    }

    /// <summary>
    /// Falls back to an empty string while no product name has been set.
    /// </summary>
    public override string Name => GeneralInfo.ProductName ?? "";

    public override string Description => "Remove MSI using product name";

    public override string Value => string.Empty;

    [RequiresUnreferencedCode("The type of the current instance cannot be statically discovered.")]
    public override BaseUpgradeActionViewModel Clone()
    {
        return new RemoveMsiUsingProductNameViewModel(this);
    }

    [RequiresUnreferencedCode("The type of the current instance cannot be statically discovered.")]
    public void Drop(DragInfo dragInfo)
    {
        // The drop is only handled for a single path ending in .msi, matched case-insensitively.
        // Anything else is ignored.
        if (dragInfo.Data is IEnumerable<string> filePaths && IsFileAllowedForDrop(filePaths))
        {
            // This cannot be null here: IsFileAllowedForDrop returns false for an empty sequence,
            // because Any finds nothing.
            var filePath = filePaths.FirstOrDefault();
            PrefillUpgradeInfo(filePath!);
        }
    }

    public void DragOver(DragInfo dragInfo)
    {
        if (dragInfo.Data is IEnumerable<string> filePaths && IsFileAllowedForDrop(filePaths))
        {
            // When the data is rejected, AcceptedOperation is left as it was.
            dragInfo.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Move;
        }
    }

    /// <summary>
    /// Each filter list is rebuilt as a new list of script objects, replacing what the script held
    /// before. Parameters are copied without further transformation.
    /// </summary>
    protected override void DoCommit()
    {
        // Transfer data back to PSADTUpgradeAction
        PSADTUpgradeAction.ProductName = GeneralInfo.ProductName;
        PSADTUpgradeAction.Exact = GeneralInfo.ExactName;
        PSADTUpgradeAction.ContinueOnError = GeneralInfo.ContinueOnError;
        PSADTUpgradeAction.Parameters = GeneralInfo.Parameters;

        PSADTUpgradeAction.IncludedApplications = IncludedApplications.Applications.Select(app =>
            new RemoveMsiUsingProductNameFilterScript
            {
                Property = app.Property,
                MatchType = app.MatchType,
                Value = app.Value
            }
        ).ToList();

        PSADTUpgradeAction.ExcludedApplications = ExcludedApplications.Applications.Select(app =>
            new RemoveMsiUsingProductNameFilterScript
            {
                Property = app.Property,
                MatchType = app.MatchType,
                Value = app.Value
            }
        ).ToList();

        // Reset state
        HasUnsavedChanges = false;
        // These child flags are cleared after the parent's. The parent's handler ignores
        // HasUnsavedChanges notifications, so clearing them does not mark the parent dirty again.
        IncludedApplications.HasUnsavedChanges = false;
        ExcludedApplications.HasUnsavedChanges = false;
    }

    [RelayCommand]
    [RequiresUnreferencedCode("The type of the current instance cannot be statically discovered.")]
    private async Task LoadMsi()
    {
        // The file picker is limited to .msi. If no file comes back, the current settings stay as
        // they are.
        var file = await _dialogManager.PickFile(".msi");
        if (file == null)
        {
            return;
        }
        PrefillUpgradeInfo(file.Path);
    }

    private void ChildViewModel_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // HasUnsavedChanges and HasErrors changes are not edits. Without this check, DoCommit
        // clearing a child's flag, or validation updating HasErrors, would mark the action unsaved
        // again.
        if (e.PropertyName != nameof(HasUnsavedChanges) && e.PropertyName != nameof(HasErrors))
        {
            HasUnsavedChanges = true;
            // Lets the navigation command re-evaluate whether it can run now that there are
            // unsaved changes.
            UpgradeActions.NavigatingFromCommand.NotifyCanExecuteChanged();
        }
    }

    [RequiresUnreferencedCode("The type of the current instance cannot be statically discovered.")]
    private void PrefillUpgradeInfo(string filePath)
    {
        // The open call sits outside the try block. Once it succeeds, the finally block closes the
        // database even if the lookup throws.
        MsiDatabaseManager.OpenDatabase(filePath);
        try
        {
            var propertyTable = MsiDatabaseManager.GetDatabase().FindTable("Property");
            // Finds the row whose Property column is "ProductName" and takes its Value column. If
            // the table or row is missing, the chain yields null and that null is assigned. The
            // assignment also triggers validation and the PropertyChanged handler, so the action
            // is marked unsaved.
            GeneralInfo.ProductName = propertyTable?.FindRows().Where("Property", "ProductName").GetSingleResult()?["Value"]!.ValueAsString()!;
        }
        finally
        {
            MsiDatabaseManager.CloseDatabase();
        }
    }

    /// <summary>
    /// For example, ["a.MSI"] is accepted, ["a.msi", "b.msi"] is rejected by the count check, and
    /// ["a.txt"] or an empty sequence is rejected because Any finds no match.
    /// </summary>
    private bool IsFileAllowedForDrop(IEnumerable<string> filePaths)
    {
        // you can drop only one file at once
        if (filePaths.Count() > 1)
        {
            return false;
        }

        // allow only .msi
        return filePaths.Any(path => string.Equals(Path.GetExtension(path), ".msi", StringComparison.OrdinalIgnoreCase));
    }
}
