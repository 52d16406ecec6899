/*
 * Shows at most one license-renewal prompt per call for a non-trial license that has an expiration
 * date and an ExpiresInVersion, choosing the wording from the days left until expiry. Five flags
 * persisted in SupportSettings record which reminder stages have already fired. The stages are a
 * 90-day subscription notice, 30 days, 1 day, expired within 31 days, and expired beyond 31 days.
 * The stage checks run in order and each match overwrites message, so the last matching stage
 * wins. It also sets the flags of earlier stages so they are not shown afterwards. A Yes answer
 * fetches the renewal URL and opens it in the web explorer.
 */
using MahApps.Metro.Controls.Dialogs;
using SelraTix.Commons;
using SelraTix.Presentation;
using SelraTix.Support;
using SelraTix.Tpw.Explorer;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace SelraTix.Shared.Presentation
{
    public class SupportDialogProvider
    {
        public static async Task CheckForExpiringSupport()
        {
            var license = DependencyManager.Find<SelraTix.Licensing.LicenseManager>().GetLicense();

            if (license != null && license.Edition != SelraTix.Licensing.LicenseEdition.Trial && license != null && license.ExpirationDate.HasValue && license != null && license.ExpiresInVersion != null)
            {
                // Truncating today to midnight makes difference count whole days from the start of
                // today. For example, an expiry 45 days ahead gives TotalDays 45, and one 10 days
                // past gives -10.
                DateTime now = DateTime.Now.Date;
                DateTime licenseExpirationDate = DependencyManager.Find<SelraTix.Licensing.LicenseManager>().GetLicense().ExpirationDate ?? DateTime.Now;
                DateTime? lastAppLicenseExpirationDate = DependencyManager.Find<SupportSettings>().LicenseExpirationDate;
                TimeSpan difference = licenseExpirationDate.Subtract(now);

                // On first run the expiration date is only recorded; the reminder flags are left
                // as they are.
                if (!lastAppLicenseExpirationDate.HasValue)
                {
                    DependencyManager.Find<SupportSettings>().LicenseExpirationDate = licenseExpirationDate;
                    DependencyManager.Find<SupportSettings>().Save();
                }
                else if (lastAppLicenseExpirationDate < licenseExpirationDate && difference.TotalDays > -31)
                {
                    DependencyManager.Find<SupportSettings>().LicenseExpirationDate = licenseExpirationDate;
                    DependencyManager.Find<SupportSettings>().FirstSubscriptionNotification = false;
                    DependencyManager.Find<SupportSettings>().FirstSupportNotification = false;
                    DependencyManager.Find<SupportSettings>().SecondSupportNotification = false;
                    DependencyManager.Find<SupportSettings>().ThirdSupportNotification = false;
                    DependencyManager.Find<SupportSettings>().FourthSupportNotification = false;
                    DependencyManager.Find<SupportSettings>().Save();
                }

                // Flags are nullable, and an unset flag counts as not yet shown.
                bool firstSubscriptionNotificationDisplayed = DependencyManager.Find<SupportSettings>().FirstSubscriptionNotification ?? false;
                bool firstSupportNotificationDisplayed = DependencyManager.Find<SupportSettings>().FirstSupportNotification ?? false;
                bool secondSupportNotificationDisplayed = DependencyManager.Find<SupportSettings>().SecondSupportNotification ?? false;
                bool thirdSupportNotificationDisplayed = DependencyManager.Find<SupportSettings>().ThirdSupportNotification ?? false;
                bool fourthSupportNotificationDisplayed = DependencyManager.Find<SupportSettings>().FourthSupportNotification ?? false;
                string message = null;
                string updateURL;

                // Applies to subscriptions only, anywhere under 91 days. For example, 60 days left
                // shows this notice once, and its flag keeps it from repeating.
                if (difference.TotalDays < 91 && license.Type == SelraTix.Licensing.LicenseType.Subscription && !firstSubscriptionNotificationDisplayed)
                {
                    message = $"Please note that your license will expire in {difference.TotalDays.ToInt()} days. Would you like to extend your subscription?";
                    DependencyManager.Find<SupportSettings>().FirstSubscriptionNotification = true;
                    DependencyManager.Find<SupportSettings>().Save();
                }

                // Also matches negative differences. At -5 this sets message, but the expired
                // stage below then overwrites it.
                if (difference.TotalDays < 31 && !firstSupportNotificationDisplayed)
                {
                    if (license.Type == SelraTix.Licensing.LicenseType.Subscription)
                        message = $"Please note that your license will expire in {difference.TotalDays.ToInt()} days. Would you like to extend your subscription?";
                    else
                        message = $"Please note that support for your license will expire in {difference.TotalDays.ToInt()} days. You may continue to use your current version, but you will not be able to activate any newer version of the software with your existing license. Would you like to purchase extended support?";

                    DependencyManager.Find<SupportSettings>().FirstSupportNotification = true;
                    DependencyManager.Find<SupportSettings>().Save();
                }

                // Uses the ToInt result, so the one-day notice fires when the difference converts
                // to 1. It also sets the first flag, which stops the 30-day notice from appearing
                // later. The perpetual-license text offers a discount window of ToInt plus 30, so
                // 1 gives 31 days.
                if (difference.TotalDays.ToInt() == 1 && !secondSupportNotificationDisplayed)
                {
                    if (license.Type == SelraTix.Licensing.LicenseType.Subscription)
                        message = $"Please note that your license will expire in {difference.TotalDays.ToInt()} day. Would you like to extend your subscription?";
                    else
                        message = $"Please note that support for your license will expire in {difference.TotalDays.ToInt()} day. You may continue to use your current version, but you will not be able to activate any newer version of the software with your existing license. We are able to offer you a reduced price if you renew within {difference.TotalDays.ToInt() + 30} days. Would you like to purchase extended support?";

                    DependencyManager.Find<SupportSettings>().FirstSupportNotification = true;
                    DependencyManager.Find<SupportSettings>().SecondSupportNotification = true;
                    DependencyManager.Find<SupportSettings>().Save();
                }

                // Covers expiry strictly between 31 days ago and today. The discount window is 30
                // plus ToInt, so 10 days past (-10) gives 20 days.
                if (difference.TotalDays < 0 && difference.TotalDays > -31 && !thirdSupportNotificationDisplayed)
                {
                    if (license.Type == SelraTix.Licensing.LicenseType.Subscription)
                        message = $"Please note that your license has expired. Pro features are disabled. Would you like to extend your subscription?";
                    else
                        message = $"Please note that support for your license has expired. You may continue to use your current version, but you will not be able to activate any newer version of the software with your existing license. We are able to offer you a reduced price if you renew within {30 + difference.TotalDays.ToInt()} days. Would you like to purchase extended support?";

                    DependencyManager.Find<SupportSettings>().FirstSupportNotification = true;
                    DependencyManager.Find<SupportSettings>().SecondSupportNotification = true;
                    DependencyManager.Find<SupportSettings>().ThirdSupportNotification = true;
                    DependencyManager.Find<SupportSettings>().Save();
                }

                // Fires only below -31, after the discount window has closed. It marks all four
                // support flags so that no earlier stage can show again.
                if (difference.TotalDays < -31 && !fourthSupportNotificationDisplayed)
                {
                    if (license.Type == SelraTix.Licensing.LicenseType.Subscription)
                        message = $"Please note that your license has expired. Pro features are disabled. Would you like to extend your subscription?";
                    else
                        message = $"Please note that support for your license has expired. You may continue to use your current version, but you will not be able to activate any newer version of the software with your existing license. Would you like to purchase extended support?";

                    DependencyManager.Find<SupportSettings>().FirstSupportNotification = true;
                    DependencyManager.Find<SupportSettings>().SecondSupportNotification = true;
                    DependencyManager.Find<SupportSettings>().ThirdSupportNotification = true;
                    DependencyManager.Find<SupportSettings>().FourthSupportNotification = true;
                    DependencyManager.Find<SupportSettings>().Save();
                }

                // Flags were saved before this point, so a prompt counts as shown even if the user
                // answers No or closes the app.
                if (message.IsNotEmpty())
                {
                    // The URL is fetched only when a prompt will actually show. A failing status
                    // yields null, and a network exception is not caught in this method.
                    updateURL = await GetUpdateUrl();
                    MetroDialogSettings settings = new MetroDialogSettings
                    {
                        AffirmativeButtonText = "Yes",
                        NegativeButtonText = "No",
                        DefaultButtonFocus = MessageDialogResult.Affirmative,
                        ColorScheme = MetroDialogColorScheme.Theme
                    };

                    if (await WindowManager.ShowMessageAsync(string.Empty, message, MessageDialogStyle.AffirmativeAndNegative, settings) == MessageDialogResult.Affirmative)
                    {
                        // Only the affirmative answer opens the URL; No simply dismisses the
                        // prompt.
                        ExplorerWrapper.OpenWebExplorer(updateURL);
                    }

                    message = null;
                    updateURL = null;
                }
            }
        }

        /// <summary>
        /// Returns the response body as the renewal URL on a success status and null on any other
        /// status; transport exceptions propagate to the awaiting caller.
        /// </summary>
        private static async Task<string> GetUpdateUrl()
        {
            using (HttpClient client = new HttpClient())
            {
                // Same process-wide TLS addition as the telemetry check, applied before every
                // request.
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                HttpResponseMessage response = await client.GetAsync(DependencyManager.Find<SupportSettings>().UpdateUrlApi);

                return response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync() : null;
            }
        }
    }
}
