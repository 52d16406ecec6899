using GarvoMex.Base;
using SelraTix.WinUI.Commons.Dialogs;

namespace GarvoMex.UI;

/// <summary>
/// The core's services reach the app's dialogs through this: it hands on to the WinUI dialog
/// manager and gives back the picked file's path, not the StorageFile.
/// </summary>
internal class DialogService : IDialogService
{
    private readonly IDialogManager _dialogManager;

    public DialogService(IDialogManager dialogManager)
    {
        _dialogManager = dialogManager;
    }

    public Task ShowErrorAsync(string message)
    {
        return _dialogManager.ShowErrorAsync(message);
    }

    public async Task<string> PickFile(params string[] extensions)
    {
        return (await _dialogManager.PickFile(extensions))?.Path;
    }
}
