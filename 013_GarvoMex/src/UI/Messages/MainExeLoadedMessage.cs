/*
 * Carries the path of a loaded main executable, with an optional progress callback, to message
 * recipients.
 */
using SelraTix.Commons;

namespace GarvoMex.UI.Messages;

internal class MainExeLoadedMessage
{
    public MainExeLoadedMessage(string filePath, ProgressCallback? callback)
    {
        FilePath = filePath;
        Callback = callback;
    }
    public string FilePath { get; }
    public ProgressCallback? Callback { get; }
}
