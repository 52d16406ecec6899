/*
 * Fetches a product's latest version from an update server as plain text and compares it with the
 * running version. Any failure in fetching or parsing is logged, and the user only hears of it on
 * a manual check. Choosing to download opens the address on the answer's second line.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;
using SelraTix.Logging;

namespace SelraTix.Updates
{
    /// <summary>
    /// Asks the update server for the product's latest version (GET {updatesServerUrl}?product={name},
    /// answered with the version on the first line and its download address on the second) and tells
    /// the user through the notification manager. An automatic check only speaks of a new version.
    /// </summary>
    public class UpdatesService
    {
        private readonly IUpdatesNotificationManager _notificationManager;
        private readonly string _updatesServerUrl;

        public UpdatesService(IUpdatesNotificationManager notificationManager, string updatesServerUrl)
        {
            _notificationManager = notificationManager;
            _updatesServerUrl = updatesServerUrl;
        }

        public async Task CheckForUpdatesAndNotify(string productName, Version version, bool isManualCheck)
        {
            string[] answer;
            Version latestVersion;
            try
            {
                using (var client = new HttpClient())
                {
                    // Splitting on both CR and LF, with empty entries removed, accepts CRLF or LF
                    // endings and blank lines, so answer[1] is the next non-empty line after the
                    // version.
                    answer = (await client.GetStringAsync(_updatesServerUrl + "?product=" + Uri.EscapeDataString(productName)))
                        .Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                }
                // An empty answer makes answer[0] throw, and a malformed version makes Parse
                // throw; both land in the catch below.
                latestVersion = Version.Parse(answer[0].Trim());
            }
            catch (Exception e)
            {
                Logger.Error("Unable to check for updates.", e);
                if (isManualCheck)
                {
                    await _notificationManager.ShowUnableToCheckForUpdatesDialog("Unable to check for updates. Please try again later.", "OK");
                }
                return;
            }

            if (latestVersion > version)
            {
                var result = await _notificationManager.ShowNewVersionAvailableDialog(
                    $"{productName} {latestVersion} is available (you have {version}). Do you want to download it?", "Download", "Remind me later");
                if (result == NewVersionAvailableNotificationResult.Download && answer.Length > 1)
                {
                    // Shell execution hands the address to the system's default handler; without a
                    // second line, choosing Download does nothing.
                    Process.Start(new ProcessStartInfo(answer[1].Trim()) { UseShellExecute = true });
                }
            }
            else if (isManualCheck)
            {
                await _notificationManager.ShowYouAreOnLatestVersionDialog($"You are on the latest version of {productName}.", "OK");
            }
        }
    }
}
