/*
 * What every quick action has: the workspace of its editors, the files the install and uninstall
 * editors edit (PowerShellEditor creates its editor only for a file), the dialog manager, whether
 * its tile shows and whether the editors use PSES.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SelraTix.WinUI.Commons.Dialogs;

namespace GarvoMex.UI.ScriptExplorer.QuickActions;

internal abstract partial class QuickActionViewModel(IDialogManager dialogManager, string workspace, bool usePSES, string fileName)
    : ObservableObject, IQuickActionViewModel
{
    public abstract string Header { get; }

    public string Workspace { get; } = workspace;

    public string InstallEditedFile => Path.Combine(Workspace, "__mw", fileName + "-install.ps1");

    public string UninstallEditedFile => Path.Combine(Workspace, "__mw", fileName + "-uninstall.ps1");

    public IDialogManager DialogManager { get; } = dialogManager;

    [ObservableProperty]
    private bool _isVisible = true;

    [ObservableProperty]
    private bool _usePSES = usePSES;

    public abstract void Cleanup();
}
