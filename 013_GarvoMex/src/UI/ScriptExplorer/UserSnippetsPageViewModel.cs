/*
 * Gives the shared snippets page model its user-snippet setup by passing the injected services to
 * the base class, along with the user source and fixed help text.
 */
using CommunityToolkit.Mvvm.Input;
using GarvoMex.Snippets;
using SelraTix.WinUI.Commons.Dialogs;
using Microsoft.Extensions.DependencyInjection;

namespace GarvoMex.UI.ScriptExplorer;

internal class UserSnippetsPageViewModel : BaseSnippetsPageViewModel
{
    private const string DescriptionText = "Snippets are templates that make it easier to enter repeating code patterns, such as loops or conditional-statements.\r\nThey can be used by typing the prefix in the script and then pressing Tab.";

    /// <summary>
    /// The dialog manager is resolved by its service key, so the container needs a keyed
    /// registration under that name.
    /// </summary>
    public UserSnippetsPageViewModel(
        MwAppSettings mwAppSettings,
        SnippetsManager snippetsManager,
        [FromKeyedServices("ScriptExplorerDialogManager")] IDialogManager dialogManager,
        IAppDeployToolkitProjectManager projectManager) : base(mwAppSettings, snippetsManager, dialogManager, SnippetSource.User, DescriptionText, projectManager)
    {
    }
}
