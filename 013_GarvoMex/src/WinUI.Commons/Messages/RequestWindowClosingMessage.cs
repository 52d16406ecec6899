using CommunityToolkit.Mvvm.Messaging.Messages;

namespace SelraTix.WinUI.Commons.Messages;

/// <summary>
/// Sent when the user closes a window; the reply is true to keep the window open.
/// </summary>
public class RequestWindowClosingMessage : AsyncRequestMessage<bool>
{
}
