/*
 * An empty class used as a message type that carries no data.
 */
namespace GarvoMex.UI.ScriptExplorer;

internal class SnippetsUpdatedMessage
{
}
