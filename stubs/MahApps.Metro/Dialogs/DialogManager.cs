/*
 * Stand-in for MahApps.Metro's DialogManager: shows a message or progress dialog in the given
 * window's dialog overlay and returns at once; the tasks end with the answer or the controller.
 */
using System.Threading.Tasks;

namespace MahApps.Metro.Controls.Dialogs
{
    public static class DialogManager
    {
        public static Task<MessageDialogResult> ShowMessageAsync(this MetroWindow window, string title, string message, MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            var dialog = new MessageDialog(window, title, message, style, settings ?? new MetroDialogSettings());
            dialog.Show();
            return dialog.Result;
        }

        public static Task<ProgressDialogController> ShowProgressAsync(this MetroWindow window, string title, string message, bool isCancelable = false, MetroDialogSettings settings = null)
        {
            var dialog = new ProgressDialog(window, title, message, isCancelable, settings ?? new MetroDialogSettings());
            dialog.Show();
            return Task.FromResult(new ProgressDialogController(dialog));
        }
    }
}
