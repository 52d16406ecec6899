/*
 * Runs a background action on the thread pool as soon as the view model is built, and exposes its
 * progress to a dialog. Each progress report from the action goes through the callback, which
 * queues a PropertyChanged for ProgressCallback on the main window's dispatcher, so bindings
 * refresh on the UI thread. Cancel asks the running action to stop through the same callback.
 */
using SelraTix.Commons;
using SelraTix.WinUI.Commons.Dialogs;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.WinUI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace GarvoMex.UI.Progress;
public sealed partial class ProgressDialog : UserControl
{
    public ProgressDialog()
    {
        InitializeComponent();
    }
}

internal partial class ProgressDialogViewModel : ObservableObject, IProgressDialog
{
    private readonly ProgressCallback _progressCallback;
    private readonly Task _backgroundTask;

    internal ProgressDialogViewModel(Action<ProgressCallback> backgroundAction)
    {
        _progressCallback = new((ProgressCallback pc) =>
        {
            // The queued task is discarded, so the reporting thread does not wait for the UI to
            // update.
            _ = App.Window.DispatcherQueue.EnqueueAsync(() => OnPropertyChanged(nameof(ProgressCallback)), DispatcherQueuePriority.Normal);
        });
        // The token only stops the task from starting if cancellation is already requested; after
        // that, the action itself must watch the callback.
        _backgroundTask = Task.Run(() => backgroundAction(_progressCallback), _progressCallback.CancellationToken);
    }

    public ProgressCallback ProgressCallback => _progressCallback;

    public Task BackgroundTask => _backgroundTask;

    [RelayCommand]
    private void Cancel()
    {
        ProgressCallback.Cancel("Cancelling...");
    }
}
