/*
 * Carries a processes-to-close string as an immutable message, fixed at construction and exposed
 * read-only.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace GarvoMex.UI.PreActions
{
    internal class SyncProcessesToCloseMessage
    {
        public SyncProcessesToCloseMessage(string processesToClose)
        {
            ProcessesToClose = processesToClose;
        }

        public string ProcessesToClose { get; }
    }
}
