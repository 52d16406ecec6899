namespace GarvoMex.UI.Templates;

/// <summary>
/// The templates list or its default changed.
/// </summary>
internal class TemplatesUpdatedMessage
{
}
