/*
 * Carries the paths of a loaded main MSI and the executables passed with it, plus an optional
 * progress callback.
 */
using System.Collections.Immutable;
using SelraTix.Commons;

namespace GarvoMex.UI.Messages;

internal class MainMsiLoadedMessage
{
    public MainMsiLoadedMessage(IEnumerable<string> filePaths, IEnumerable<string> executables, ProgressCallback? callback)
    {
        // Both sequences are copied into immutable lists here, so later changes to the caller's
        // collections never reach recipients.
        FilePaths = filePaths.ToImmutableList();
        Executables = executables.ToImmutableList();
        Callback = callback;
    }
    public ImmutableList<string> FilePaths { get; }
    public ImmutableList<string> Executables { get; }
    public ProgressCallback? Callback { get; }
}
