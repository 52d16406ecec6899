/*
 * Runs a piece of work and, if the work is still running after a short delay, shows a MahApps
 * progress dialog on the main window that closes when the work ends. A caller gets an instance
 * from Create, sets it up with the With... methods, then calls InvokeAsync or one of the
 * InvokeBackground overloads. The InvokeBackground overloads wrap the work in Task.Run and hand it
 * to InvokeAsync. The work reports through ProgressCallback: its message and progress are stored
 * and, once the dialog exists, pushed to it. One semaphore orders these reports with the showing
 * and closing of the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using SelraTix.Commons;

using Task = System.Threading.Tasks.Task;

namespace SelraTix.Presentation
{
    public class ActionWithProgressDialog
    {
        #region Fields

        /// <summary>
        /// Passed to the work through the instance; each report it receives is stored and forwarded
        /// to the dialog while holding _locker.
        /// </summary>
        private readonly ProgressCallback _progressCallback;
        /// <summary>
        /// Count of one, so it works as an async mutex shared by progress reports,
        /// ShowProgressDialog and CloseProgressDialog.
        /// </summary>
        private readonly SemaphoreSlim _locker;
        /// <summary>
        /// Last reported text and value are kept so that a dialog appearing after reports were made
        /// starts from them instead of blank.
        /// </summary>
        private string _message;
        private double _progress;
        private MetroDialogSettings _metroDialogSettings;
        private ProgressDialogController _progressDialogController;
        /// <summary>
        /// Other MetroWindows hidden while the dialog is up; CloseProgressDialog shows them again.
        /// </summary>
        private IEnumerable<Window> _visibleWindows;
        /// <summary>
        /// Work that finishes within this many milliseconds never causes the dialog to appear.
        /// </summary>
        private int _waitMillisBeforeShowingAnimation = 500;

        #endregion Fields

        #region Constructors

        private ActionWithProgressDialog()
        {
            _locker = new SemaphoreSlim(1);

            // The handler waits for the lock, so a report that arrives while the dialog is being
            // created is applied only after the controller is assigned, and then reaches it.
            _progressCallback = new ProgressCallback(
                async cb =>
                {
                    await _locker.WaitAsync();
                    _message = cb.Message;
                    _progress = cb.Progress;
                    _progressDialogController?.SetMessage(_message);
                    _progressDialogController?.SetProgress(_progress);
                    _locker.Release();
                },
                ProgressCallback.MessageSeverity.Information);
        }

        #endregion Constructors

        #region Actions

        public ProgressCallback ProgressCallback
        {
            get { return _progressCallback; }
        }

        #endregion Actions

        #region Methods

        /// <summary>
        /// The constructor is private, so instances come only from here.
        /// </summary>
        public static ActionWithProgressDialog Create()
        {
            return new ActionWithProgressDialog();
        }

        /// <summary>
        /// The action runs on a thread-pool thread, which keeps the calling thread free to show and
        /// update the dialog; the instance is passed in so the action can reach ProgressCallback.
        /// </summary>
        public async Task InvokeBackground(Action<ActionWithProgressDialog> action)
        {
            await InvokeAsync(async awpd => await Task.Run(() =>
            {
                action.Invoke(this);
            }));
        }

        public async Task InvokeBackground(Func<ActionWithProgressDialog, Task> action)
        {
            // Task.Run unwraps the task the action returns, so the dialog stays up until that
            // inner task finishes, not just until it has started.
            await InvokeAsync(async awpd => await Task.Run(() => action.Invoke(this)));
        }

        public async Task<T> InvokeBackground<T>(Func<ActionWithProgressDialog, T> action)
        {
            return await InvokeAsync(awpd => Task.Run(() => action.Invoke(this)));
        }

        public async Task InvokeAsync(Func<ActionWithProgressDialog, Task> action)
        {
            try
            {
                // The action is started before the delay task, so its synchronous part runs on the
                // calling thread first; if it completes synchronously, ShowProgressDialog finds it
                // done and shows nothing.
                Task actionTask = action.Invoke(this);
                Task delayTask = Task.Delay(_waitMillisBeforeShowingAnimation);

                // Returns after the delay or the work, whichever ends first. For example, with a
                // 500 ms delay and work taking 200 ms, it returns at 200 ms and no dialog is
                // created.
                await ShowProgressDialog(delayTask, actionTask);
                // An exception from the work propagates from here, and it reaches the caller only
                // after the finally block has closed the dialog and shown the hidden windows
                // again.
                await actionTask;
            }
            finally
            {
                await CloseProgressDialog();
            }
        }

        public async Task<T> InvokeAsync<T>(Func<ActionWithProgressDialog, Task<T>> action)
        {
            try
            {
                Task<T> actionTask = action.Invoke(this);
                Task delayTask = Task.Delay(_waitMillisBeforeShowingAnimation);

                await ShowProgressDialog(delayTask, actionTask);
                return await actionTask;
            }
            finally
            {
                await CloseProgressDialog();
            }
        }

        /// <summary>
        /// Before a run this only sets the text the dialog will open with; during a run it also
        /// updates the open dialog.
        /// </summary>
        public ActionWithProgressDialog WithInitialMessage(string message)
        {
            _message = message;
            _progressDialogController?.SetMessage(message);
            return this;
        }

        public ActionWithProgressDialog WithoutDelay()
        {
            // Task.Delay(0) is already complete, so the dialog opens at once unless the work has
            // already finished.
            _waitMillisBeforeShowingAnimation = 0;
            return this;
        }

        public ActionWithProgressDialog WithDelay(Int32 milliseconds)
        {
            _waitMillisBeforeShowingAnimation = milliseconds;
            return this;
        }

        public ActionWithProgressDialog WithMetroDialogSettings(MetroDialogSettings settings)
        {
            _metroDialogSettings = settings;
            return this;
        }


        /// <summary>
        /// Switches an open dialog to an indeterminate bar and reapplies the stored message;
        /// _progress is left unchanged, and without an open dialog nothing happens.
        /// </summary>
        public ActionWithProgressDialog ResetToIndeterminate()
        {
            _progressDialogController?.SetMessage(_message);
            _progressDialogController?.SetIndeterminate();
            return this;
        }

        private async Task ShowProgressDialog(Task delayTask, Task actionTask, CancellationTokenSource cancellationTokenSource = null)
        {
            // Task.WhenAny does not rethrow, so a failing action does not fault this method; the
            // failure surfaces where the action task itself is awaited.
            await Task.WhenAny(delayTask, actionTask);
            await _locker.WaitAsync();
            try
            {
                if (!actionTask.IsCompleted)
                {
                    // When a modal loop is running and a MetroWindow is active, that active window
                    // stays visible along with the main window; otherwise every visible
                    // MetroWindow except the main one is hidden.
                    if (ComponentDispatcher.IsThreadModal && WindowManager.GetActiveWindow() is MetroWindow)
                    {
                        _visibleWindows = WindowManager.GetVisibleWindows().OfType<MetroWindow>().Except(WindowManager.GetMainWindow()).Except(WindowManager.GetActiveWindow()).ToList();
                    }
                    else
                    {
                        _visibleWindows = WindowManager.GetVisibleWindows().OfType<MetroWindow>().Except(WindowManager.GetMainWindow()).ToList();
                    }
                    _visibleWindows.ForEach(x => x.Hide());

                    // The dialog is always placed on the main window, which must be a MetroWindow
                    // for the cast to succeed; it is cancelable only when a token source is given.
                    _progressDialogController = await WindowManager.ShowProgressAsync((MetroWindow)WindowManager.GetMainWindow(), string.Empty, _message, cancellationTokenSource != null, _metroDialogSettings);
                    _progressDialogController.SetMessage(_message);
                    _progressDialogController.SetProgress(_progress);

                    // A stored progress of exactly 0, whether never reported or reported as 0,
                    // shows an indeterminate bar instead of an empty one.
                    if (_progress == 0)
                    {
                        _progressDialogController.SetIndeterminate();
                    }

                    if (cancellationTokenSource != null)
                    {
                        _progressDialogController.Canceled += (o, e) =>
                        {
                            cancellationTokenSource.Cancel();
                        };
                    }
                }
            }
            finally
            {
                _locker.Release();
            }
        }

        private async Task CloseProgressDialog()
        {
            await _locker.WaitAsync();
            // Only a run that actually showed a dialog shows the hidden windows again; a run that
            // ended within the delay changes nothing here.
            if (_progressDialogController != null)
            {
                await _progressDialogController.CloseAsync();
                _progressDialogController = null;
                _visibleWindows?.ForEach(x => x.Show());
            }
            _locker.Release();
        }

        #endregion Methods
    }
}
