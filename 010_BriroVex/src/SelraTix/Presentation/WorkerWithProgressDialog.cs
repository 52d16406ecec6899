/*
 * Runs an action on the thread pool and, if it is still running once a full delay has passed,
 * shows a MahApps progress dialog that closes when the action ends. Callers set the delay and
 * blocking with the setter methods, report from inside the action with SetMessage and SetProgress,
 * and start the work with an ExecuteAction overload. The cancellation overload makes the dialog
 * cancelable and links its Cancel button to the token given to the action. A semaphore of count
 * one orders reports with the showing and closing of the dialog, and stored values are applied
 * when the dialog appears.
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
using SelraTix.Presentation;

namespace SelraTix.Presentation
{
    public class WorkerWithProgressDialog
    {
        #region Fields

        private ProgressDialogController progressDialogController;
        private string message;
        private double progress;
        private int waitMillisBeforeShowingAnimation = 500;
        private IEnumerable<Window> visibleWindows;
        /// <summary>
        /// Taken asynchronously by the show and close steps, and synchronously by SetMessage and
        /// SetProgress, which block their caller until it is free.
        /// </summary>
        private SemaphoreSlim locker = new SemaphoreSlim(1);
        /// <summary>
        /// When set, ExecuteAction also blocks its calling thread for up to the delay.
        /// </summary>
        private Boolean waitProgressWithBlocking;

        #endregion Fields

        #region Properties

        #endregion Properties

        #region Actions

        public async Task ExecuteAction(Action action, CancellationTokenSource cancellationTokenSource = null)
        {
            try
            {
                Task delayTask = Task.Delay(waitMillisBeforeShowingAnimation);
                // The action starts on a thread-pool thread right away, so the delay and the work
                // run side by side.
                Task actionTask = Task.Run(new Action(() => { action.Invoke(); }));

                // With no delay, the dialog is shown before the action is awaited. Otherwise
                // ShowProgressDialog runs on its own while this method goes on to await the
                // action.
                if (waitMillisBeforeShowingAnimation == 0)
                {
                    await ShowProgressDialog(delayTask, actionTask, cancellationTokenSource);
                }
                else
                {
                    ShowProgressDialog(delayTask, actionTask, cancellationTokenSource);
                }


                if (waitMillisBeforeShowingAnimation > 0 && waitProgressWithBlocking)
                {
                    // Blocks the calling thread until the delay ends or the action finishes,
                    // whichever comes first.
                    Task.WaitAny(delayTask, actionTask);
                }

                // An exception from the action propagates from here, and the finally block closes
                // the dialog before the caller sees it.
                await actionTask;
            }
            finally
            {
                await CloseProgressDialog();
            }
        }

        public async Task<T> ExecuteAction<T>(Func<T> action)
        {
            try
            {
                Task delayTask = Task.Delay(waitMillisBeforeShowingAnimation);
                Task<T> actionTask = Task.Run(() => action.Invoke());

                if (waitMillisBeforeShowingAnimation == 0)
                {
                    await ShowProgressDialog(delayTask, actionTask);
                }
                else
                {
                    ShowProgressDialog(delayTask, actionTask);
                }

                if (waitMillisBeforeShowingAnimation > 0 && waitProgressWithBlocking)
                {
                    Task.WaitAny(delayTask, actionTask);
                }

                return await actionTask;
            }
            finally
            {
                await CloseProgressDialog();
            }
        }

        public async Task ExecuteAction(Action<CancellationToken> action)
        {
            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
            CancellationToken cancellationToken = cancellationTokenSource.Token;
            // Each call gets a new token source. Cancelling only marks the token, so the action
            // has to check it itself.
            await ExecuteAction(new Action(() => { action.Invoke(cancellationToken); }), cancellationTokenSource);
        }

        private async Task ShowProgressDialog(Task delayTask, Task actionTask, CancellationTokenSource cancellationTokenSource = null)
        {
            // Waits the whole delay even if the action ended sooner, then checks it. For example,
            // an action done after 100 ms with a 500 ms delay: CloseProgressDialog finds no
            // controller at 100 ms, and this check at 500 ms sees the action complete, so no
            // dialog appears.
            await delayTask;
            await locker.WaitAsync();
            try
            {
                if (!actionTask.IsCompleted)
                {
                    // In a modal loop with an active MetroWindow, the dialog goes on that active
                    // window and only the other non-main windows are hidden; otherwise it goes on
                    // the main window and every other MetroWindow is hidden.
                    if (ComponentDispatcher.IsThreadModal && WindowManager.GetActiveWindow() is MetroWindow)
                    {
                        visibleWindows = WindowManager.GetVisibleWindows().OfType<MetroWindow>().Except(WindowManager.GetMainWindow()).Except(WindowManager.GetActiveWindow()).ToList();
                        visibleWindows.ForEach(x => x.Hide());
                        progressDialogController = await WindowManager.ShowProgressAsync((MetroWindow)WindowManager.GetActiveWindow(), string.Empty, message, cancellationTokenSource != null);
                    }
                    else
                    {
                        visibleWindows = WindowManager.GetVisibleWindows().OfType<MetroWindow>().Except(WindowManager.GetMainWindow()).ToList();
                        visibleWindows.ForEach(x => x.Hide());
                        progressDialogController = await WindowManager.ShowProgressAsync((MetroWindow)WindowManager.GetMainWindow(), string.Empty, message, cancellationTokenSource != null);
                    }
                    progressDialogController.SetMessage(message);
                    progressDialogController.SetProgress(progress);

                    // A stored progress of exactly 0 shows an indeterminate bar instead of an
                    // empty one.
                    if (progress == 0)
                    {
                        progressDialogController.SetIndeterminate();
                    }

                    if (cancellationTokenSource != null)
                    {
                        // Cancel only signals the token source; the dialog stays open until the
                        // action returns and CloseProgressDialog runs.
                        progressDialogController.Canceled += (o, e) =>
                        {
                            cancellationTokenSource.Cancel();
                        };
                    }
                }
            }
            finally
            {
                locker.Release();
            }
        }

        private async Task CloseProgressDialog()
        {
            await locker.WaitAsync();
            if (progressDialogController != null)
            {
                await progressDialogController.CloseAsync();
                progressDialogController = null;
                visibleWindows?.ForEach(x => x.Show());
            }
            locker.Release();
        }

        public void SetMessage(String message)
        {
            // A call made while the dialog is being shown waits until the controller is assigned,
            // then updates it; before that, the value is only stored.
            locker.Wait();
            this.message = message;
            progressDialogController?.SetMessage(message);
            locker.Release();
        }

        public void SetProgress(Double progress)
        {
            locker.Wait();
            this.progress = progress;
            progressDialogController?.SetProgress(progress);
            locker.Release();
        }

        public void ShowProgressImmediately()
        {
            // A zero delay also makes ExecuteAction await the dialog before the action and skip
            // the blocking wait.
            waitMillisBeforeShowingAnimation = 0;
        }

        public void SetDelay(Int32 milliseconds)
        {
            waitMillisBeforeShowingAnimation = milliseconds;
        }

        public void WaitProgressWithBlocking()
        {
            waitProgressWithBlocking = true;
        }

        /// <summary>
        /// Takes no lock and stores nothing: before the dialog appears this does nothing, and a
        /// dialog shown later becomes indeterminate only if the stored progress is 0.
        /// </summary>
        public void SetIndeterminate()
        {
            progressDialogController?.SetIndeterminate();
        }

        #endregion Actions
    }

}
