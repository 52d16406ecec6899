/*
 * Sends one "Launch" event to Application Insights at startup, but only when a remote switch
 * answers with text that parses as true. IsTelemetryEnabled fetches that switch. If the request
 * throws, it starts the internet-required dialog and returns null at once, and that null turns
 * telemetry off. The dialog keeps trial or license-less users in a loop until they exit or
 * activate a license that is neither. SendLaunchEvent swallows any exception in its body, so
 * telemetry problems never surface to the caller.
 */
using BriroVex.Config;
using MahApps.Metro.Controls.Dialogs;
using SelraTix.Commons;
using SelraTix.Presentation;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using SelraTix.Licensing;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace SelraTix.Shared
{
    public static class TelemetryProvider
    {
        public static async Task SendLaunchEvent(string appName, string appVersion, Action activateLicenseCallback = null, string advancedEditorViewType = null)
        {
            try
            {
                bool telemetryEnabled;
                // TryParse leaves telemetryEnabled false for a null or non-boolean answer; "True"
                // and "true" both enable telemetry, while "yes" does not.
                bool.TryParse(await IsTelemetryEnabled(appName, activateLicenseCallback), out telemetryEnabled);

                if (telemetryEnabled)
                {
                    // The key goes on the global active configuration before the client is built,
                    // so the parameterless TelemetryClient picks it up.
                    TelemetryConfiguration.Active.InstrumentationKey = "<instrumentation-key>";
                    TelemetryClient telemetryClient = new TelemetryClient();
                    EventTelemetry eventTelemetry = new EventTelemetry();
                    License license = DependencyManager.Find<LicenseManager>().GetLicense();
                    // With no license every field falls back to "Community"; the ?. on Edition and
                    // Type makes ToString yield null there, so the fallback applies to them too.
                    string company = (license?.Company) ?? "Community";
                    string email = (license?.Email) ?? "Community";
                    string edition = license?.Edition.ToString() ?? "Community";
                    string type = license?.Type.ToString() ?? "Community";

                    eventTelemetry.Name = "Launch";
                    eventTelemetry.Properties["App"] = appName;
                    eventTelemetry.Properties["Version"] = appVersion;
                    eventTelemetry.Properties["Company"] = company;
                    eventTelemetry.Properties["License Email"] = email;
                    eventTelemetry.Properties["License Edition"] = edition;
                    eventTelemetry.Properties["License Type"] = type;

                    // The view-type property is added only when IsNotEmpty accepts the value, so
                    // launches without it carry six properties.
                    if (advancedEditorViewType.IsNotEmpty())
                    {
                        eventTelemetry.Properties["Advanced Editor View Type"] = advancedEditorViewType;
                    }

                    telemetryClient.TrackEvent(eventTelemetry);
                    // Flush pushes the buffered event out now rather than waiting for the
                    // channel's next send.
                    telemetryClient.Flush();
                }
            }
            catch { }
        }

        /// <summary>
        /// Blocks offline use for trial or license-less users: Exit ends the process with code 0,
        /// and "Activate license" runs the callback and then re-reads the license. Any other
        /// edition skips the dialog entirely.
        /// </summary>
        private static async Task ShowInternetRequiredDialog(string appName, Action activateLicenseCallback = null)
        {
            License license = DependencyManager.Find<LicenseManager>().GetLicense();
            string message = $"{appName} requires an active internet connection. To use {appName} without an active internet connection, please purchase PRO version.";
            var settings = new MetroDialogSettings
            {
                AffirmativeButtonText = "Exit",
                NegativeButtonText = "Activate license",
                ColorScheme = MetroDialogColorScheme.Theme
            };

            if (license?.Edition == LicenseEdition.Trial)
                message = $"{appName} requires an active internet connection. Trial version cannot be used offline. To use {appName} without an active internet connection, please purchase PRO version.";

            if (license?.Edition == LicenseEdition.Trial || license.IsEmpty())
            {
                do
                {
                    // The license is re-read on each pass so that an activation done by the
                    // callback changes both the message and the loop condition.
                    license = DependencyManager.Find<LicenseManager>().GetLicense();
                    if (license?.Edition == LicenseEdition.Trial)
                        message = $"{appName} requires an active internet connection. Trial version cannot be used offline. To use {appName} without an active internet connection, please purchase PRO version.";

                    if (await WindowManager.ShowMessageAsync(string.Empty, message, MessageDialogStyle.AffirmativeAndNegative, settings) == MessageDialogResult.Affirmative)
                    {
                        Environment.Exit(0);
                    }
                    else
                    {
                        activateLicenseCallback?.Invoke();
                        license = DependencyManager.Find<LicenseManager>().GetLicense();
                    }
                }
                while (license?.Edition == LicenseEdition.Trial || license.IsEmpty());
            }
        }

        private static async Task<string> IsTelemetryEnabled(string appName, Action activateLicenseCallback = null)
        {
            using (HttpClient client = new HttpClient())
            {
                // OR-ing adds TLS 1.1 and 1.2 to the process-wide setting without removing
                // protocols already enabled, so it affects every later connection in the process.
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                try
                {
                    HttpResponseMessage response = await client.GetAsync(DependencyManager.Find<MrpAppSettingsConfig>().TelemetryServiceUrl + "/api/IsTelemetryEnabled?code=<function-key>");

                    // A non-success status returns null, which disables telemetry but, unlike a
                    // thrown exception, shows no dialog.
                    return response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync() : null;
                }
                catch
                {
                    // The dialog method returns at its first await, so this null comes back while
                    // the dialog is still open.
                    ShowInternetRequiredDialog(appName, activateLicenseCallback);
                    return null;
                }
            }
        }
    }
}
