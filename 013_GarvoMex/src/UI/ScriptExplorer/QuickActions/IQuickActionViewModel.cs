// A quick action of the script explorer: its tile (header, shown when it matches the search) and
// Cleanup, which resets it before it opens.
namespace GarvoMex.UI.ScriptExplorer.QuickActions;

internal interface IQuickActionViewModel
{
    string Header { get; }

    bool IsVisible { get; set; }

    void Cleanup();
}
