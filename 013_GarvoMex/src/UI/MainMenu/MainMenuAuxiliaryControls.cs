/*
 * Decides when Save and Save as can run, and runs them through the project manager. IsDisplayed
 * combines the open project with the main menu's selected page, and both commands use it as their
 * CanExecute. Nothing here watches either source, so a caller must call Refresh after the project
 * or the page changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace GarvoMex.UI.MainMenu;

/// <summary>
/// The buttons under the main menu's project pages (Save, Save as): shown while a project is
/// open and a project page is selected.
/// </summary>
internal partial class MainMenuAuxiliaryControls : ObservableObject
{
    /// <summary>
    /// Separator, GetPro, DigitalSignature, Templates, Template and Settings are left out, so the
    /// buttons hide on those pages.
    /// </summary>
    private static readonly MainMenuPageItemId[] ProjectPages =
    [
        MainMenuPageItemId.General, MainMenuPageItemId.MainActions, MainMenuPageItemId.PreActions,
        MainMenuPageItemId.PostActions, MainMenuPageItemId.Upgrade, MainMenuPageItemId.Upgrade_Action,
        MainMenuPageItemId.Editor, MainMenuPageItemId.Configuration,
    ];

    private readonly MainMenuPageViewModel _mainMenu;
    private readonly IAppDeployToolkitProjectManager _appDeployToolkitProjectManager;

    public MainMenuAuxiliaryControls(MainMenuPageViewModel mainMenu, IAppDeployToolkitProjectManager appDeployToolkitProjectManager)
    {
        _mainMenu = mainMenu;
        _appDeployToolkitProjectManager = appDeployToolkitProjectManager;
    }

    /// <summary>
    /// For example, Editor selected with a project open gives true, and Settings gives false; with
    /// no project or no selected page it is false.
    /// </summary>
    public bool IsDisplayed => _appDeployToolkitProjectManager.GetProject() != null &&
                               _mainMenu.SelectedPage is { } page && ProjectPages.Contains(page.Id);

    /// <summary>
    /// Makes the bound buttons query IsDisplayed again and enable or disable.
    /// </summary>
    public void Refresh()
    {
        SaveCommand.NotifyCanExecuteChanged();
        SaveAsCommand.NotifyCanExecuteChanged();
    }

    [RelayCommand(CanExecute = nameof(IsDisplayed))]
    private async Task Save() => await _appDeployToolkitProjectManager.Save();

    [RelayCommand(CanExecute = nameof(IsDisplayed))]
    private async Task SaveAs() => await _appDeployToolkitProjectManager.SaveAs();
}
