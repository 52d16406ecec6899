/*
 * Backs one post-action card (after install, uninstall or repair): the PSADT prompt with custom
 * text shown after the action. DoRead and DoWrite go through the phase's prompt command, and the
 * page is editable only when the script has the phase.
 */
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using GarvoMex.AppDeployToolkit;

namespace GarvoMex.UI.PostActions;

internal partial class BasePostActionViewModel : AbstractAppDeployToolkitViewModel
{
    [ObservableProperty]
    private bool _showCustomMessage;

    [ObservableProperty]
    private string? _customMessageText;

    /// <summary>
    /// Picks this card's phase (post install, uninstall or repair) out of a project, so one class
    /// serves all three cards.
    /// </summary>
    private readonly Func<AppDeployToolkitProject, PostPhaseScript> _postPhaseProvider;

    public BasePostActionViewModel(Func<AppDeployToolkitProject, PostPhaseScript> postPhaseProvider)
    {
        _postPhaseProvider = postPhaseProvider;
        // Listens to its own changes so that turning the custom message off also clears its text.
        PropertyChanged += ReactOnPropertyChange;
    }

    protected override void DoRead(AppDeployToolkitProject project, ProjectAction projectAction)
    {
        // Both values come from the phase's prompt command, and DoWrite puts them back there the
        // same way.
        var phase = _postPhaseProvider(project);
        ShowCustomMessage = phase.ShowInstallPromptCommand.ShowCustomMessage;
        CustomMessageText = phase.ShowInstallPromptCommand.CustomMessageText;
    }

    protected override void DoWrite(AppDeployToolkitProject project)
    {
        var phase = _postPhaseProvider(project);
        phase.ShowInstallPromptCommand.ShowCustomMessage = ShowCustomMessage;
        phase.ShowInstallPromptCommand.CustomMessageText = CustomMessageText;
    }

    /// <summary>
    /// The state with no project: no custom message and no text.
    /// </summary>
    protected override void DoReset()
    {
        ShowCustomMessage = false;
        CustomMessageText = null;
    }

    /// <summary>
    /// The provider is called again on each check, so the result follows the project's current
    /// script rather than a cached phase.
    /// </summary>
    protected override bool EvaluateIfEditable(AppDeployToolkitProject project) => _postPhaseProvider(project).IsMatch;

    private void ReactOnPropertyChange(object? sender, PropertyChangedEventArgs args)
    {
        // Clearing the text when the box is unchecked means DoWrite saves null, not an old message
        // the user can no longer see.
        if (args.PropertyName == nameof(ShowCustomMessage) && !ShowCustomMessage)
        {
            CustomMessageText = null;
        }
    }
}

/// <summary>
/// Each subclass binds the base to one phase of the deploy script, such as PostInstall.
/// </summary>
internal class PostInstallViewModel() : BasePostActionViewModel(project => project.DeployApplicationPs1File.PostInstall);

internal class PostUninstallViewModel() : BasePostActionViewModel(project => project.DeployApplicationPs1File.PostUninstall);

internal class PostRepairViewModel() : BasePostActionViewModel(project => project.DeployApplicationPs1File.PostRepair);
