// A script explorer page that the window's search box filters (built-in and user snippets, quick actions).
namespace GarvoMex.UI.ScriptExplorer;

internal interface ISearchableScriptExplorerViewModel
{
    void Search(string text);
}
