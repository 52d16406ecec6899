/*
 * Checks which one dialog UpdatesService asks for after it fetches the latest version over HTTP. A
 * local HttpListener gives one answer, and a recording IUpdatesNotificationManager stands in for
 * the dialogs. The recorded tags are then compared with the expected one. The server answers a
 * single request, so the test awaits it after the check.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using SelraTix.Updates;
using Xunit;

namespace Tests.Updates
{
    public class UpdatesServiceTests
    {
        /// <summary>
        /// Records a tag for each dialog asked for. The new-version dialog answers Remind.
        /// </summary>
        private class Notifications : IUpdatesNotificationManager
        {
            public readonly List<string> Shown = new List<string>();

            public Task<NewVersionAvailableNotificationResult> ShowNewVersionAvailableDialog(string message, string downloadOption, string remindOption)
            {
                Shown.Add("new");
                return Task.FromResult(NewVersionAvailableNotificationResult.Remind);
            }

            public Task ShowUnableToCheckForUpdatesDialog(string message, string confirmationOption)
            {
                Shown.Add("unable");
                return Task.CompletedTask;
            }

            public Task ShowYouAreOnLatestVersionDialog(string message, string confirmationOption)
            {
                Shown.Add("latest");
                return Task.CompletedTask;
            }
        }

        // The server answers the latest version of GarvoMex only; null: no server.
        [Theory]
        [InlineData("2.0.0", false, "new")]
        [InlineData("1.0.0", true, "latest")]
        [InlineData(null, true, "unable")]
        [InlineData(null, false, null)]
        public async Task NotifiesWhatTheServerAnswers(string latestVersion, bool isManualCheck, string expected)
        {
            // Port 0 lets the OS pick a free port. The probe is stopped at once, and only its
            // number is kept for the URL.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/updates/";
            probe.Stop();
            using var listener = new HttpListener();
            // With no version the listener never starts, so the check meets a closed port.
            // Awaiting the completed task then returns at once.
            Task server = Task.CompletedTask;
            if (latestVersion != null)
            {
                listener.Prefixes.Add(url);
                listener.Start();
                server = Task.Run(async () =>
                {
                    var context = await listener.GetContextAsync();
                    // Only a request whose product query value is GarvoMex gets 200. The body is
                    // written either way: the version on the first line and a download URL on the
                    // second.
                    context.Response.StatusCode = context.Request.QueryString["product"] == "GarvoMex" ? 200 : 404;
                    var body = Encoding.UTF8.GetBytes(latestVersion + "\nhttp://127.0.0.1/GarvoMex.msi\n");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                });
            }

            var notifications = new Notifications();
            await new UpdatesService(notifications, url).CheckForUpdatesAndNotify("GarvoMex", new Version(1, 0, 0), isManualCheck);
            await server;

            // In the last case a failed automatic check shows no dialog, while a failed manual
            // check shows the unable dialog.
            Assert.Equal(expected == null ? new string[0] : new[] { expected }, notifications.Shown);
        }
    }
}
