/*
 * Keeps an editable list of upgrade actions read from the project's pre-install upgrade section,
 * wrapping each script in a typed view model; DoRead builds the list and DoWrite writes each
 * item's PSADTUpgradeAction back. The New and Open commands place a working item in
 * SelectedAction, with SelectedActionIndex null for a new item or the list position for an
 * existing one, then navigate to the action page. Add, Save, delete and Cancel then commit or
 * discard that item and navigate back to the Upgrade page, sending ProjectModifiedMessage when the
 * list changed. Add, Save and both delete commands require a license, and a
 * LicenseActivatedMessage re-raises IsLicensed. A validation attribute at the end accepts
 * non-string values and strings that parse as a GUID.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SelraTix.Licensing;
using SelraTix.WinUI.Commons.Dialogs;
using GarvoMex.AppDeployToolkit;
using GarvoMex.UI.Help;
using GarvoMex.UI.MainMenu;
using GarvoMex.UI.Messages;
using GarvoMex.UI.PowerShell;
using GarvoMex.UI.Settings;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using V3 = GarvoMex.AppDeployToolkit.V3;
using V4 = GarvoMex.AppDeployToolkit.V4;

namespace GarvoMex.UI.Upgrade;

internal partial class UpgradeViewModel : AbstractAppDeployToolkitViewModel
{
    private readonly IDialogManager _dialogManager;
    private readonly LicenseManager _licenseManager;
    private readonly PowerShellEditorWorkspaceViewModel _powerShellEditorWorkspaceViewModel;

    /// <summary>
    /// DoWrite copies this list in its current order, so its order is the order written to the
    /// project.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<BaseUpgradeActionViewModel> _upgradeActions = new ObservableCollection<BaseUpgradeActionViewModel>();

    [ObservableProperty]
    private BaseUpgradeActionViewModel? _selectedAction;

    /// <summary>
    /// Null marks SelectedAction as a new item, so Add is enabled. A value is the index of the item
    /// being edited, so Save and Delete are enabled. The CanAdd and CanSave checks depend on this
    /// split.
    /// </summary>
    [ObservableProperty]
    private int? _selectedActionIndex;

    public UpgradeViewModel(
        IDialogManager dialogManager
        , LicenseManager licenseManager
        , PowerShellEditorWorkspaceViewModel powerShellEditorWorkspaceViewModel
        )
    {
        _dialogManager = dialogManager;
        _licenseManager = licenseManager;
        _powerShellEditorWorkspaceViewModel = powerShellEditorWorkspaceViewModel;

        // Lets a license activation elsewhere refresh bindings on IsLicensed without reloading the
        // project.
        Messenger.Register<UpgradeViewModel, LicenseActivatedMessage>(this, (r, m) => Receive(m));
    }

    public bool IsLicensed => _licenseManager.GetLicense() is not null;

    protected override void DoRead(AppDeployToolkitProject project, ProjectAction projectAction)
    {
        // An open edit is cancelled before the list is rebuilt, so its unsaved flag is cleared and
        // navigation returns to the Upgrade page.
        if (SelectedAction is not null)
        {
            CancelCommand.Execute(default);
        }

        UpgradeActions.Clear();

        // Actions matching none of the four script interfaces get no view model and are not
        // listed.
        foreach (var upgradeAction in project.DeployApplicationPs1File.PreInstall.Upgrade.Actions)
        {
            BaseUpgradeActionViewModel? upgradeActionViewModel = null;

            // Checks run in this order and the first match wins, so a script implementing several
            // interfaces gets the view model of the earliest one.
            if (upgradeAction is IRemoveMsiUsingProductCodeScript removeMsiUsingProductCodeScript)
            {
                upgradeActionViewModel = new RemoveMsiUsingProductCodeViewModel(this, _dialogManager, removeMsiUsingProductCodeScript);
            }
            else if (upgradeAction is V3.IRemoveMsiUsingProductNameScript removeMsiUsingProductNameScriptV3)
            {
                upgradeActionViewModel = new RemoveMsiUsingProductNameViewModelV3(this, _dialogManager, removeMsiUsingProductNameScriptV3);
            }
            else if (upgradeAction is V4.IRemoveMsiUsingProductNameScript removeMsiUsingProductNameScriptV4)
            {
                upgradeActionViewModel = new RemoveMsiUsingProductNameViewModelV4(this, _dialogManager, removeMsiUsingProductNameScriptV4, _powerShellEditorWorkspaceViewModel);
            }
            else if (upgradeAction is IRemoveExeUsingCommandLineScript removeExeUsingCommandLineScript)
            {
                upgradeActionViewModel = new RemoveExeUsingCommandLineViewModel(this, _dialogManager, removeExeUsingCommandLineScript);
            }

            if (upgradeActionViewModel is not null)
            {
                // Validation on load lets loaded items show their errors in the list before they
                // are opened.
                upgradeActionViewModel.Validate();

                UpgradeActions.Add(upgradeActionViewModel);
            }
        }
    }

    protected override void DoWrite(AppDeployToolkitProject project)
    {
        // Replaces the project's action list with a new list built from the view models in display
        // order.
        project.DeployApplicationPs1File.PreInstall.Upgrade.Actions = UpgradeActions.Select(action => action.PSADTUpgradeAction).ToList();
    }

    protected override void DoReset()
    {
        if (SelectedAction is not null)
        {
            CancelCommand.Execute(default);
        }

        UpgradeActions.Clear();
    }

    /// <summary>
    /// The page is editable only when the pre-install section of the deploy script was matched.
    /// </summary>
    protected override bool EvaluateIfEditable(AppDeployToolkitProject project)
    {
        return project.DeployApplicationPs1File.PreInstall.IsMatch;
    }

    /// <summary>
    /// Left empty so that property edits send no ProjectModifiedMessage; Add, Save and delete send
    /// it themselves after changing the list.
    /// </summary>
    protected override void SendProjectModifiedMessages(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
    }

    [RelayCommand]
    private void NewRemoveMsiUsingProductCode()
    {
        SelectedAction = new RemoveMsiUsingProductCodeViewModel(this, _dialogManager, Project.DeployApplicationPs1File.PreInstall.Upgrade.NewRemoveMsiUsingProductCodeScript());
        // default for int? is null, which marks the item as new so Add rather than Save applies.
        SelectedActionIndex = default;

        NavigateToSelectedAction();
    }

    [RelayCommand]
    private void NewRemoveMsiUsingProductName()
    {
        var script = Project.DeployApplicationPs1File.PreInstall.Upgrade.NewRemoveMsiUsingProductNameScript();

        // V4 is checked before V3. If the script matches neither, SelectedAction keeps its
        // previous value.
        if (script is V4.IRemoveMsiUsingProductNameScript scriptV4)
        {
            SelectedAction = new RemoveMsiUsingProductNameViewModelV4(this, _dialogManager, scriptV4, _powerShellEditorWorkspaceViewModel);
        }
        else if (script is V3.IRemoveMsiUsingProductNameScript scriptV3)
        {
            SelectedAction = new RemoveMsiUsingProductNameViewModelV3(this, _dialogManager, scriptV3);
        }

        SelectedActionIndex = default;

        NavigateToSelectedAction();
    }

    [RelayCommand]
    private void NewRemoveExeUsingCommandLine()
    {
        SelectedAction = new RemoveExeUsingCommandLineViewModel(this, _dialogManager, Project.DeployApplicationPs1File.PreInstall.Upgrade.NewRemoveExeUsingCommandLineScript());
        SelectedActionIndex = default;

        NavigateToSelectedAction();
    }

    [RelayCommand]
    private void Open(BaseUpgradeActionViewModel selectedAction)
    {
        // Edits go to a clone, so the listed item stays unchanged until Save replaces it, and
        // Cancel simply drops the clone. The index is looked up with the original reference
        // because the clone is not in the list.
        SelectedAction = selectedAction.Clone();
        SelectedActionIndex = UpgradeActions.IndexOf(selectedAction);

        SelectedAction!.Validate();

        NavigateToSelectedAction();
    }

    private void NavigateToSelectedAction()
    {
        // Send returns the message after the navigation handler has filled its Response, whose
        // Name is then set to the action's description.
        var navigationMessage = Messenger.Send(new RequestMainMenuNavigationMessage(MainMenuPageItemId.Upgrade_Action));

        navigationMessage.Response.Name = SelectedAction!.Description;
    }

    [RelayCommand(CanExecute = nameof(CanAdd))]
    private void Add()
    {
        // With validation errors the method returns early, so nothing is added and the user stays
        // on the action page.
        SelectedAction!.Validate();

        if (SelectedAction.HasErrors)
        {
            return;
        }

        SelectedAction.Commit();

        UpgradeActions.Add(SelectedAction);

        Messenger.Send(new RequestMainMenuNavigationMessage(MainMenuPageItemId.Upgrade));

        Messenger.Send(new ProjectModifiedMessage());
    }

    private bool CanAdd() => SelectedAction is not null && SelectedActionIndex is null && IsLicensed;

    [RelayCommand(CanExecute = nameof(CanSave))]
    private void Save()
    {
        SelectedAction!.Validate();

        if (SelectedAction.HasErrors)
        {
            return;
        }

        SelectedAction.Commit();

        // Removing and then inserting at the same index swaps the committed clone in place of the
        // original. For example, an item at index 2 of 4 stays at index 2.
        UpgradeActions.RemoveAt(SelectedActionIndex!.Value);
        UpgradeActions.Insert(SelectedActionIndex!.Value, SelectedAction);

        Messenger.Send(new RequestMainMenuNavigationMessage(MainMenuPageItemId.Upgrade));

        Messenger.Send(new ProjectModifiedMessage());
    }

    private bool CanSave() => SelectedAction is not null && SelectedActionIndex is not null && IsLicensed;

    [RelayCommand(CanExecute = nameof(CanDelete))]
    private async Task Delete()
    {
        // Deletes the original item at the position recorded by Open.
        await DeleteUpgradeAction(SelectedActionIndex!.Value);
    }

    private bool CanDelete() => SelectedAction is not null && SelectedActionIndex is not null && IsLicensed;

    [RelayCommand(CanExecute = nameof(CanDeleteFromContextMenu))]
    private async Task DeleteFromContextMenu(BaseUpgradeActionViewModel upgradeAction)
    {
        // The row is located by reference, because context menu deletion has no open selection to
        // take an index from.
        var upgradeActionIndex = UpgradeActions.IndexOf(upgradeAction);

        await DeleteUpgradeAction(upgradeActionIndex);
    }

    private bool CanDeleteFromContextMenu(BaseUpgradeActionViewModel? upgradeAction) => upgradeAction is not null && IsLicensed;

    private async Task DeleteUpgradeAction(int upgradeActionIndex)
    {
        var result = await _dialogManager.ShowDeleteConfirmation();

        if (result == ContentDialogResult.Primary)
        {
            // Clearing the flag makes CanExecuteOnNavigatingFrom false, so leaving the page after
            // a confirmed delete does not raise the unsaved-changes prompt.
            if (SelectedAction is not null)
            {
                SelectedAction.HasUnsavedChanges = false;
            }

            UpgradeActions.RemoveAt(upgradeActionIndex);

            Messenger.Send(new RequestMainMenuNavigationMessage(MainMenuPageItemId.Upgrade));

            Messenger.Send(new ProjectModifiedMessage());
        }
    }

    [RelayCommand(CanExecute = nameof(CanCancel))]
    private void Cancel()
    {
        // Clearing the flag makes CanExecuteOnNavigatingFrom false, so the navigation back does
        // not prompt about unsaved changes.
        SelectedAction!.HasUnsavedChanges = false;

        Messenger.Send(new RequestMainMenuNavigationMessage(MainMenuPageItemId.Upgrade));
    }

    private bool CanCancel() => SelectedAction is not null;

    [RelayCommand(CanExecute = nameof(CanExecuteOnNavigatingFrom))]
    private async Task OnNavigatingFrom(MainMenuPageItemId navigatingTo)
    {
        // Primary ("Yes") keeps the user editing. Any other result resends navigation to the page
        // originally requested.
        var result = await _dialogManager.ShowDialogAsync("Unsaved changes", "Item has not been added yet. Would you like to continue editing?", "Yes", "No");

        if (result != ContentDialogResult.Primary)
        {
            Messenger.Send(new RequestMainMenuNavigationMessage(navigatingTo));
        }
    }

    private bool CanExecuteOnNavigatingFrom() => SelectedAction is not null && SelectedAction.HasUnsavedChanges;

    [RelayCommand]
    private void OnNavigatedFrom()
    {
        // Clearing the selection after leaving the page disables Add, Save, Delete and Cancel
        // until the next New or Open command.
        SelectedAction = null;

        SelectedActionIndex = default;
    }

    [RelayCommand]
    private async Task ShowGetPro() => await _dialogManager.ShowDialogAsync(new ProFeatureDialogViewModel());

    private void Receive(LicenseActivatedMessage message) => OnPropertyChanged(nameof(IsLicensed));
}

/// <summary>
/// Non-string values, including null, pass validation. Strings pass only when Guid.TryParse accepts
/// them.
/// </summary>
internal class ValidGuidAttribute : ValidationAttribute
{
    protected override ValidationResult IsValid(object? value, ValidationContext validationContext)
    {
        if (value is not string strValue)
        {
            return ValidationResult.Success;
        }

        if (System.Guid.TryParse(strValue, out _))
        {
            return ValidationResult.Success;
        }

        // Uses the ErrorMessage given where the attribute is applied.
        return new ValidationResult(ErrorMessage);
    }
}
