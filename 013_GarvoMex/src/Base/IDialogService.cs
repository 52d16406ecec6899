namespace GarvoMex.Base;

/// <summary>
/// The dialogs the core's services need from the app. The app implements it over its WinUI dialog
/// manager, so that no WinUI type (a dialog, a picked StorageFile) reaches the core.
/// </summary>
public interface IDialogService
{
    Task ShowErrorAsync(string message);

    /// <summary>
    /// Lets the user pick a file with one of the extensions (".msi").
    /// </summary>
    /// <returns>The file's path, or null when the user cancels.</returns>
    Task<string> PickFile(params string[] extensions);
}
