using System.Threading.Tasks;

namespace SelraTix.Updates
{
    /// <summary>
    /// Shows the user the outcome of an update check (the app implements it over its dialogs).
    /// </summary>
    public interface IUpdatesNotificationManager
    {
        Task<NewVersionAvailableNotificationResult> ShowNewVersionAvailableDialog(string message, string downloadOption, string remindOption);

        Task ShowUnableToCheckForUpdatesDialog(string message, string confirmationOption);

        Task ShowYouAreOnLatestVersionDialog(string message, string confirmationOption);
    }

    public enum NewVersionAvailableNotificationResult
    {
        Download,
        Remind,
        Cancel
    }
}
