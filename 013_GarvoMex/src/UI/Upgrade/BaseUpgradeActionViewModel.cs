/*
 * The base of the upgrade action view models (remove an MSI by product code or name, remove an EXE
 * by its command line). Each wraps one upgrade action of the project's script: the page edits a
 * copy (Clone shares the wrapped action), Commit copies the values into the action, and Edit opens
 * the data card dialog on a copy and takes the copy as the selected action when it is accepted.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.WinUI.Commons.Dialogs;
using GarvoMex.AppDeployToolkit;
using GarvoMex.UI.Validation;
using Microsoft.UI.Xaml.Controls;

namespace GarvoMex.UI.Upgrade;

internal abstract partial class BaseUpgradeActionViewModel : ObservableValidatorExt
{
    [ObservableProperty]
    private bool _hasUnsavedChanges;

    protected BaseUpgradeActionViewModel(UpgradeViewModel upgradeActions, IDialogManager dialogManager, IUpgradeAction upgradeAction)
    {
        UpgradeActions = upgradeActions;
        DialogManager = dialogManager;
        PSADTUpgradeAction = upgradeAction;
    }

    protected BaseUpgradeActionViewModel(BaseUpgradeActionViewModel self)
        : this(self.UpgradeActions, self.DialogManager, self.PSADTUpgradeAction)
    {
        _hasUnsavedChanges = self._hasUnsavedChanges;
    }

    public UpgradeViewModel UpgradeActions { get; }

    protected IDialogManager DialogManager { get; }

    public IUpgradeAction PSADTUpgradeAction { get; }

    public abstract string Name { get; }

    public abstract string Description { get; }

    public abstract string Value { get; }

    public abstract BaseUpgradeActionViewModel Clone();

    public void Commit()
    {
        DoCommit();
        HasUnsavedChanges = false;
    }

    protected abstract void DoCommit();

    protected virtual Task PostProcessEdit() => Task.CompletedTask;

    [RelayCommand]
    private async Task Edit()
    {
        var copy = Clone();
        if (HasErrors)
        {
            copy.Validate();
        }

        if (await DialogManager.ShowDialogAsync(copy) == ContentDialogResult.Primary)
        {
            await copy.PostProcessEdit();
            copy.HasUnsavedChanges = true;
            UpgradeActions.SelectedAction = copy;
            UpgradeActions.NavigatingFromCommand.NotifyCanExecuteChanged();
        }
    }
}

internal abstract class BaseUpgradeActionViewModel<T> : BaseUpgradeActionViewModel where T : IUpgradeAction
{
    protected BaseUpgradeActionViewModel(UpgradeViewModel upgradeActions, IDialogManager dialogManager, T upgradeAction)
        : base(upgradeActions, dialogManager, upgradeAction)
    { }

    protected BaseUpgradeActionViewModel(BaseUpgradeActionViewModel<T> self) : base(self)
    { }

    public new T PSADTUpgradeAction => (T)base.PSADTUpgradeAction;
}
