/*
 * Turns update-check outcomes into dialogs shown through the injected dialog manager, always with
 * an empty title. The new-version dialog maps the pressed button to a download, remind or cancel
 * result. The other two dialogs only show a message with a single confirm option and return
 * nothing.
 */
using SelraTix.Updates;
using SelraTix.WinUI.Commons.Dialogs;

namespace GarvoMex.UI.Updates
{
	internal class UpdatesNotificationManager : IUpdatesNotificationManager
	{
		private readonly IDialogManager _dialogManager;

		public UpdatesNotificationManager(IDialogManager dialogManager)
		{
			_dialogManager = dialogManager;
		}

		public async Task<NewVersionAvailableNotificationResult> ShowNewVersionAvailableDialog(string message, string downloadOption, string remindOption)
		{
			var result = await _dialogManager.ShowDialogAsync(String.Empty, message, downloadOption, remindOption, String.Empty);
			// Any result other than Primary or Secondary, including a dismissed dialog, becomes
			// Cancel.
			switch (result)
			{
				case Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary:
					return NewVersionAvailableNotificationResult.Download;

				case Microsoft.UI.Xaml.Controls.ContentDialogResult.Secondary:
					return NewVersionAvailableNotificationResult.Remind;

				default:
					return NewVersionAvailableNotificationResult.Cancel;
			}
		}

		public async Task ShowUnableToCheckForUpdatesDialog(string message, string confirmationOption)
		{
			await _dialogManager.ShowDialogAsync(String.Empty, message, null, confirmationOption);
		}

		public async Task ShowYouAreOnLatestVersionDialog(string message, string confirmationOption)
		{
			await _dialogManager.ShowDialogAsync(String.Empty, message, null, confirmationOption);
		}
	}
}
