using GarvoMex.Base;
using SelraTix.WinUI.Commons.Dialogs;

namespace GarvoMex.UI;

/// <summary>
/// GarvoMex.Core's dialogs (the exception handler's error, OpenDatabaseService's MSI pick) over
/// the main window's dialog manager.
/// </summary>
internal class DialogService : IDialogService
{
    private readonly IDialogManager _dialogManager;

    public DialogService(IDialogManager dialogManager)
    {
        _dialogManager = dialogManager;
    }

    public Task ShowErrorAsync(string message) => _dialogManager.ShowErrorAsync(message);

    public async Task<string> PickFile(params string[] extensions) => (await _dialogManager.PickFile(extensions))?.Path;
}
