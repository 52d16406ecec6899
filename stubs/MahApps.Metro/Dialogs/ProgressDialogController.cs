/*
 * Stand-in for MahApps.Metro's progress dialog and its controller. The controller may be called
 * from any thread: each change is handed to the dialog's dispatcher.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls.Dialogs
{
    internal class ProgressDialog : BaseMetroDialog
    {
        public ProgressDialog(MetroWindow owner, string title, string message, bool isCancelable, MetroDialogSettings settings)
            : base(owner, title, message)
        {
            ProgressBar = new ProgressBar { Height = 6, Minimum = 0, Maximum = 1 };
            Body.Children.Add(ProgressBar);
            if (isCancelable)
            {
                CancelButton = new Button { Content = settings.NegativeButtonText, MinWidth = 80, Margin = new Thickness(0, 16, 0, 0), HorizontalAlignment = HorizontalAlignment.Right };
                Body.Children.Add(CancelButton);
            }
        }

        public ProgressBar ProgressBar { get; }

        public Button CancelButton { get; }

        public new void SetMessage(string message)
        {
            base.SetMessage(message);
        }
    }

    public class ProgressDialogController
    {
        private readonly ProgressDialog _dialog;

        internal ProgressDialogController(ProgressDialog dialog)
        {
            _dialog = dialog;
            if (dialog.CancelButton != null)
            {
                dialog.CancelButton.Click += (o, e) =>
                {
                    dialog.CancelButton.IsEnabled = false;
                    Canceled?.Invoke(this, EventArgs.Empty);
                };
            }
        }

        public event EventHandler Canceled;

        public void SetMessage(string message)
        {
            Invoke(() => _dialog.SetMessage(message));
        }

        public void SetProgress(double value)
        {
            Invoke(() =>
            {
                _dialog.ProgressBar.IsIndeterminate = false;
                _dialog.ProgressBar.Value = value;
            });
        }

        public void SetIndeterminate()
        {
            Invoke(() => _dialog.ProgressBar.IsIndeterminate = true);
        }

        public Task CloseAsync()
        {
            return _dialog.Dispatcher.InvokeAsync(() => _dialog.Close()).Task;
        }

        private void Invoke(Action action)
        {
            _dialog.Dispatcher.BeginInvoke(action);
        }
    }
}
