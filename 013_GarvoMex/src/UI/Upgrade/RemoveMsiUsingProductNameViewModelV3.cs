/*
 * Edits an upgrade action that removes MSI products by name. The constructor copies the script's
 * product name, flags, parameters and include and exclude filter lists into three child view
 * models, and DoCommit writes them back onto the script. A change to any child marks the action as
 * unsaved and re-queries the parent's navigation command. A product name can be prefilled by
 * picking or dropping a single .msi file, whose Property table is read through MsiDatabaseManager
 * between an open and a close call. Clone builds a copy from each child's Clone and subscribes to
 * the new children.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.Database;
using SelraTix.WinUI.Commons.Dialogs;
using GarvoMex.UI.Validation;
using GarvoMex.AppDeployToolkit.V3;
using GarvoMex.UI.DragAndDrop;
using RemoveMsiUsingProductNameFilterScript = GarvoMex.AppDeployToolkit.V3.RemoveMsiUsingProductNameFilterScript;

namespace GarvoMex.UI.Upgrade
{
    internal partial class RemoveMsiUsingProductNameViewModelV3 : BaseUpgradeActionViewModel<IRemoveMsiUsingProductNameScript>,
        IDropTarget
    {
        private readonly IDialogManager _dialogManager;

        /// <summary>
        /// These three children hold all editable state until DoCommit copies it back onto
        /// PSADTUpgradeAction.
        /// </summary>
        [Valid] [ObservableProperty] private RemoveMsiUsingProductNameGeneralInfoViewModelV3 _generalInfo;
        [Valid] [ObservableProperty] private RemoveMsiUsingProductNameFiltersViewModelV3 _includedApplications;
        [Valid] [ObservableProperty] private RemoveMsiUsingProductNameFiltersViewModelV3 _excludedApplications;

        public RemoveMsiUsingProductNameViewModelV3(
            UpgradeViewModel upgradeActions,
            IDialogManager dialogManager, IRemoveMsiUsingProductNameScript upgradeAction)
            : base(upgradeActions, dialogManager, upgradeAction)
        {
            _dialogManager = dialogManager;
            
            _generalInfo = new RemoveMsiUsingProductNameGeneralInfoViewModelV3(_dialogManager)
            {
                ProductName = upgradeAction.ProductName,
                ExactName = upgradeAction.Exact,
                ContinueOnError = upgradeAction.ContinueOnError,
                Parameters = upgradeAction.Parameters
            };
            
            // The filter view model stores MatchType as a string, so a null enum becomes a null
            // string. DoCommit parses it back.
            _includedApplications = new RemoveMsiUsingProductNameFiltersViewModelV3(_dialogManager, "Filter applications",
                "Filter Applications to include for uninstallation", new ObservableCollection<RemoveMsiUsingProductNameFilterViewModelV3>(
                    upgradeAction.IncludedApplications.Select(app => new RemoveMsiUsingProductNameFilterViewModelV3
                    {
                        Property = app.Property,
                        MatchType = app.MatchType?.ToString(),
                        Value = app.Value,
                    })));
            
            _excludedApplications = new RemoveMsiUsingProductNameFiltersViewModelV3(_dialogManager, "Exclude applications",
                "Filter Applications to exclude from uninstallation", new ObservableCollection<RemoveMsiUsingProductNameFilterViewModelV3>(
                    upgradeAction.ExcludedApplications.Select(app => new RemoveMsiUsingProductNameFilterViewModelV3
                    {
                        Property = app.Property,
                        MatchType = app.MatchType?.ToString(),
                        Value = app.Value,
                    })));
            
            // Handlers are attached only after the backing fields are set, so filling in the
            // initial values does not mark the action as unsaved.
            GeneralInfo.PropertyChanged += ChildViewModel_PropertyChanged;
            IncludedApplications.PropertyChanged += ChildViewModel_PropertyChanged;
            ExcludedApplications.PropertyChanged += ChildViewModel_PropertyChanged;

            SubscribeToChildErrorsChangedEvents();
        }

        /// <summary>
        /// Serves Clone. The children come from their own Clone, and the handlers are attached
        /// again so that changes to the copy's children reach the copy.
        /// </summary>
        private RemoveMsiUsingProductNameViewModelV3(RemoveMsiUsingProductNameViewModelV3 self) : base(self)
        {
            _dialogManager = self._dialogManager;
            _generalInfo = self.GeneralInfo.Clone();
            _includedApplications = self.IncludedApplications.Clone();
            _excludedApplications = self.ExcludedApplications.Clone();
            
            GeneralInfo.PropertyChanged += ChildViewModel_PropertyChanged;
            IncludedApplications.PropertyChanged += ChildViewModel_PropertyChanged;
            ExcludedApplications.PropertyChanged += ChildViewModel_PropertyChanged;

            SubscribeToChildErrorsChangedEvents();
        }

        /// <summary>
        /// Falls back to an empty string while no product name is set.
        /// </summary>
        public override string Name => GeneralInfo.ProductName ?? "";

        public override string Description => "Remove MSI using product name";

        public override string Value => string.Empty;
        
        public override BaseUpgradeActionViewModel Clone()
        {
            return new RemoveMsiUsingProductNameViewModelV3(this);
        }

        public void Drop(DragInfo dragInfo)
        {
            // IsFileAllowedForDrop passes only when there is exactly one path and it ends in .msi,
            // so the null-forgiving FirstOrDefault below always finds that path.
            if (dragInfo.Data is not IEnumerable<string> filePaths || !IsFileAllowedForDrop(filePaths))
            {
                return;
            }
            var filePath = filePaths.FirstOrDefault()!;
            PrefillUpgradeInfo(filePath);
        }

        public void DragOver(DragInfo dragInfo)
        {
            if (dragInfo.Data is not IEnumerable<string> filePaths || !IsFileAllowedForDrop(filePaths))
            {
                return;
            }
            // A rejected drag returns early and leaves AcceptedOperation unchanged.
            dragInfo.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Move;
        }

        /// <summary>
        /// Rebuilds both filter lists as new script objects instead of editing the existing ones.
        /// </summary>
        protected override void DoCommit()
        {
            PSADTUpgradeAction.ProductName = GeneralInfo.ProductName;
            PSADTUpgradeAction.Exact = GeneralInfo.ExactName;
            PSADTUpgradeAction.ContinueOnError = GeneralInfo.ContinueOnError;
            PSADTUpgradeAction.Parameters = GeneralInfo.Parameters;
            // Enum.TryParse returns false for a null or unrecognised string, and MatchType is then
            // written as null. So a MatchType of "Foo", if the enum has no such member, is stored
            // as null.
            PSADTUpgradeAction.IncludedApplications = IncludedApplications.Applications.Select(app =>
                new RemoveMsiUsingProductNameFilterScript()
                {
                    Property = app.Property,
                    MatchType = Enum.TryParse(app.MatchType, out RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterMatchType result) ? result : null,
                    Value = app.Value
                }).ToList();
            PSADTUpgradeAction.ExcludedApplications = ExcludedApplications.Applications.Select(app =>
                new RemoveMsiUsingProductNameFilterScript()
                {
                    Property = app.Property,
                    MatchType = Enum.TryParse(app.MatchType, out RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterMatchType result) ? result : null,
                    Value = app.Value
                }).ToList();

            // Clears the unsaved flags on this action and on both filter lists after writing.
            HasUnsavedChanges = false;
            IncludedApplications.HasUnsavedChanges = false;
            ExcludedApplications.HasUnsavedChanges = false;
        }

        [RelayCommand]
        private async Task LoadMsi()
        {
            // Offers only .msi files. A null result means no file was chosen, so nothing changes.
            var file = await _dialogManager.PickFile(
                [".msi"]);
            if (file is null)
            {
                return;
            }

            PrefillUpgradeInfo(file.Path);
        }
        
        private void ChildViewModel_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A HasErrors notification comes from validation rather than from an edit, so it must
            // not mark the action as unsaved.
            if (e.PropertyName is "HasErrors")
            {
                return;
            }
            HasUnsavedChanges = true;
            // Lets the navigation command re-evaluate whether leaving is allowed now that there
            // are unsaved changes.
            UpgradeActions.NavigatingFromCommand.NotifyCanExecuteChanged();
        }
        
        private void PrefillUpgradeInfo(string filePath)
        {
            // The database is opened before the lookup and closed in the finally block, so it is
            // released even if the lookup throws.
            MsiDatabaseManager.OpenDatabase(filePath);
            try
            {
                var propertyTable = MsiDatabaseManager.GetDatabase().FindTable("Property");
                // If the Property table or its ProductName row is missing, the chain yields null,
                // and ProductName is then overwritten with null.
                var productNameRow = propertyTable?.FindRows().Where("Property", "ProductName").GetSingleResult();
                GeneralInfo.ProductName = productNameRow?["Value"]!.ValueAsString()!;
            }
            finally
            {
                MsiDatabaseManager.CloseDatabase();
            }
        }

        private bool IsFileAllowedForDrop(IEnumerable<string> filePaths)
        {
            // More than one path is rejected. An empty sequence also fails, because Any finds
            // nothing.
            if (filePaths.Count() > 1)
            {
                return false;
            }
            
            // The extension check ignores case, so both "Setup.MSI" and "setup.msi" pass.
            return filePaths.Any(path => Path.GetExtension(path)
                .Equals(".msi", StringComparison.OrdinalIgnoreCase));
        }
    }
}
