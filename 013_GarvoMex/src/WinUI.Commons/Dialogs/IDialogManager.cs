using Microsoft.UI.Xaml.Controls;
using Windows.Storage;

namespace SelraTix.WinUI.Commons.Dialogs;

/// <summary>
/// Shows content dialogs and file pickers over a window.
/// </summary>
public interface IDialogManager
{
    /// <summary>
    /// A message with up to three buttons; a null or empty text hides its button.
    /// </summary>
    Task<ContentDialogResult> ShowDialogAsync(string title, string content, string primaryButtonText,
        string secondaryButtonText = null, string closeButtonText = null);

    /// <summary>
    /// The view registered for the view model's type, with the view model as its data context.
    /// </summary>
    Task<ContentDialogResult> ShowDialogAsync(object viewModel);

    Task<ContentDialogResult> ShowDeleteConfirmation();

    Task ShowErrorAsync(string message);

    Task ShowErrorAsync(string title, string message);

    /// <summary>
    /// Shows the progress dialog until its background task ends, then rethrows what the task threw.
    /// </summary>
    Task ShowProgressDialogAsync(IProgressDialog progressDialog);

    /// <summary>
    /// Null when the user cancels. The extensions are given with their dot (".msi").
    /// </summary>
    Task<StorageFile> PickFile(params string[] extensions);

    Task<StorageFolder> PickFolder();
}
