/*
 * Applies the shared snippets page logic to the App snippet source with fixed description text, so
 * its list is read-only, because CanModify allows changes only for the User source.
 */
using Microsoft.Extensions.DependencyInjection;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using GarvoMex.Snippets;
using System.Linq.Expressions;
using Microsoft.UI.Xaml.Controls;
using GarvoMex.UI.Settings;
using System.Runtime.CompilerServices;
using SelraTix.WinUI.Commons.Dialogs;

namespace GarvoMex.UI.ScriptExplorer;

internal class BuiltInSnippetsPageViewModel : BaseSnippetsPageViewModel
{
    private const string DescriptionText =
        "Snippets are templates that make it easier to enter repeating code patterns, such as loops or conditional-statements.\r\n" +
        "They can be used by typing the prefix in the script and then pressing Tab. Built-in snippets cannot be edited.";

    /// <summary>
    /// The dialog manager is taken from the container under the ScriptExplorerDialogManager key.
    /// </summary>
    public BuiltInSnippetsPageViewModel(MwAppSettings mwAppSettings, SnippetsManager snippetsManager, [FromKeyedServices("ScriptExplorerDialogManager")] IDialogManager dialogManager, IAppDeployToolkitProjectManager projectManager)
        :base(mwAppSettings, snippetsManager, dialogManager, SnippetSource.App, DescriptionText, projectManager)
    {
    }
}
