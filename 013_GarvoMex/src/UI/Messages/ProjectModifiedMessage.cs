namespace GarvoMex.UI.Messages;

/// <summary>
/// A page changed the project (the project manager marks it modified).
/// </summary>
internal class ProjectModifiedMessage
{
}
