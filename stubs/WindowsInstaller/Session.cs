// Stand-in for Windows Installer: the session that msiexec hands to a custom action (DTF's Session).
// It holds the CustomActionData it is given and collects the lines the custom action logs.
using System.Collections.Generic;

namespace Microsoft.Deployment.WindowsInstaller
{
    public sealed class Session
    {
        private readonly List<string> logLines = new List<string>();

        public Session(string customActionData)
        {
            CustomActionData = new CustomActionData(customActionData);
        }

        public CustomActionData CustomActionData { get; }

        /// <summary>The lines logged so far, in order.</summary>
        public IList<string> LogLines => logLines.AsReadOnly();

        public void Log(string msg)
        {
            logLines.Add(msg);
        }
    }
}
