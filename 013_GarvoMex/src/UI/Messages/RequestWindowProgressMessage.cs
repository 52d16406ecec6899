namespace GarvoMex.UI.Messages;

/// <summary>
/// Shows or hides the main window's progress bar.
/// </summary>
internal class RequestWindowProgressMessage
{
    public RequestWindowProgressMessage(bool show)
    {
        Show = show;
    }

    public bool Show { get; }
}
