/*
 * Shows dialogs over the window that the provider returns. Plain message dialogs are built from
 * text; view model dialogs create the view type that the map gives for the view model's exact type
 * and take the title, buttons and size from attached DialogHelper values on that view. The file
 * and folder pickers are given the window's handle before use. Progress dialogs close themselves
 * when their background task ends.
 */
using System.Diagnostics.CodeAnalysis;
using GarvoMex.UI;
using GarvoMex.UI.Dialogs;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.Storage;
using Windows.Storage.Pickers;

namespace SelraTix.WinUI.Commons.Dialogs;

/// <summary>
/// Shows dialogs over the window of type TWindow. A view model's dialog is the view that the map
/// gives for its type, in a ContentDialog whose title, size and buttons come from the view's
/// DialogHelper properties.
/// </summary>
internal class DialogManager<[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicParameterlessConstructor)] TWindow>
    : IDialogManager where TWindow : Window
{
    private readonly WindowProvider<TWindow> _windowProvider;
    /// <summary>
    /// Keyed by exact runtime type: a view model type that is not in the map throws
    /// KeyNotFoundException from the indexer.
    /// </summary>
    private readonly Dictionary<Type, TypeDescriptor> _views;

    public DialogManager(WindowProvider<TWindow> windowProvider, Dictionary<Type, TypeDescriptor> views)
    {
        _windowProvider = windowProvider;
        _views = views;
    }

    public async Task<ContentDialogResult> ShowDialogAsync(string title, string content, string primaryButtonText,
        string secondaryButtonText = null, string closeButtonText = null)
    {
        var dialog = NewDialog();
        dialog.Title = title;
        dialog.Content = new TextBlock { Text = content, TextWrapping = TextWrapping.Wrap };
        // Null texts become empty, and ContentDialog hides a button whose text is empty.
        dialog.PrimaryButtonText = primaryButtonText ?? string.Empty;
        dialog.SecondaryButtonText = secondaryButtonText ?? string.Empty;
        dialog.CloseButtonText = closeButtonText ?? string.Empty;
        dialog.DefaultButton = ContentDialogButton.Primary;
        return await dialog.ShowAsync();
    }

    public async Task<ContentDialogResult> ShowDialogAsync(object viewModel)
    {
        return await NewViewDialog(viewModel).ShowAsync();
    }

    /// <summary>
    /// Primary is returned for Delete, and None for Cancel or dismissal.
    /// </summary>
    public Task<ContentDialogResult> ShowDeleteConfirmation()
    {
        return ShowDialogAsync("Delete", "Do you want to delete the selected item?", "Delete", null, "Cancel");
    }

    public Task ShowErrorAsync(string message)
    {
        return ShowErrorAsync("Error", message);
    }

    public Task ShowErrorAsync(string title, string message)
    {
        // Only the close button shows, since the null primary text becomes empty.
        return ShowDialogAsync(title, message, null, null, "Ok");
    }

    public async Task ShowProgressDialogAsync(IProgressDialog progressDialog)
    {
        var dialog = NewViewDialog(progressDialog);
        var dispatcherQueue = dialog.DispatcherQueue;
        // The continuation runs after the task ends in any way, including a fault, and queues Hide
        // on the dialog's dispatcher because it may run on a pool thread.
        _ = progressDialog.BackgroundTask.ContinueWith(_ => dispatcherQueue.TryEnqueue(dialog.Hide));
        // An already finished task skips showing, since the queued Hide could come before
        // ShowAsync.
        if (!progressDialog.BackgroundTask.IsCompleted)
        {
            await dialog.ShowAsync();
        }

        // Awaiting the task passes its exceptions to the caller; after cancellation is requested
        // it is not awaited here.
        if (!progressDialog.ProgressCallback.CancellationToken.IsCancellationRequested)
        {
            await progressDialog.BackgroundTask;
        }
    }

    public async Task<StorageFile> PickFile(params string[] extensions)
    {
        var picker = new FileOpenPicker();
        WinRT.Interop.InitializeWithWindow.Initialize(picker, WinRT.Interop.WindowNative.GetWindowHandle(_windowProvider.Provide()));
        // With no extensions the filter is "*", so every file is offered; PickFile(".msi") offers
        // only .msi files.
        foreach (var extension in extensions.DefaultIfEmpty("*"))
        {
            picker.FileTypeFilter.Add(extension);
        }

        // Null when the user cancels.
        return await picker.PickSingleFileAsync();
    }

    public async Task<StorageFolder> PickFolder()
    {
        var picker = new FolderPicker();
        WinRT.Interop.InitializeWithWindow.Initialize(picker, WinRT.Interop.WindowNative.GetWindowHandle(_windowProvider.Provide()));
        // The folder picker needs at least one filter entry.
        picker.FileTypeFilter.Add("*");
        return await picker.PickSingleFolderAsync();
    }

    private ContentDialog NewDialog()
    {
        // A ContentDialog needs a XamlRoot to show; it comes from the window's content.
        return new ContentDialog { XamlRoot = _windowProvider.Provide().Content.XamlRoot };
    }

    private ContentDialog NewViewDialog(object viewModel)
    {
        // The view type needs a parameterless constructor for Activator.
        var view = (FrameworkElement)Activator.CreateInstance(_views[viewModel.GetType()].Type)!;
        view.DataContext = viewModel;
        var dialog = NewDialog();
        dialog.Content = view;
        dialog.Title = DialogHelper.GetTitle(view);
        dialog.PrimaryButtonText = DialogHelper.GetPrimaryButtonText(view) ?? string.Empty;
        dialog.PrimaryButtonCommand = DialogHelper.GetPrimaryButtonCommand(view);
        dialog.CloseButtonText = DialogHelper.GetCloseButtonText(view) ?? string.Empty;
        dialog.CloseButtonCommand = DialogHelper.GetCloseButtonCommand(view);
        dialog.DefaultButton = ContentDialogButton.Primary;
        if (!double.IsNaN(DialogHelper.GetWidth(view)))
        {
            // Overrides the resource on this dialog only; NaN means no width was set.
            dialog.Resources["ContentDialogMaxWidth"] = DialogHelper.GetWidth(view);
        }

        if (!double.IsNaN(DialogHelper.GetHeight(view)))
        {
            dialog.Resources["ContentDialogMaxHeight"] = DialogHelper.GetHeight(view);
        }

        // The primary button keeps the dialog open while the view says so (bound to its view
        // model's validation errors, as a rule).
        dialog.PrimaryButtonClick += (_, args) => args.Cancel = DialogHelper.GetDoNotCloseOnPrimaryButtonClick(view);

        // Without CanUserClose, Escape does not close the dialog: only its buttons or the code do.
        if (!DialogHelper.GetCanUserClose(view))
        {
            // The close is held back only while all three conditions hold: no button caused it,
            // there is no close button, and the view model is a progress dialog whose task is
            // still running. Once that task completes, the queued Hide goes through.
            dialog.Closing += (_, args) =>
            {
                if (args.Result == ContentDialogResult.None && dialog.CloseButtonText.Length == 0 &&
                    viewModel is IProgressDialog { BackgroundTask.IsCompleted: false })
                {
                    args.Cancel = true;
                }
            };
        }

        return dialog;
    }
}
