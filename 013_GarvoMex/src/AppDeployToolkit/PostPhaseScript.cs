using System.Collections.Generic;

namespace GarvoMex.AppDeployToolkit;

/// <summary>
/// A post-install, post-uninstall or post-repair phase: the prompt with custom text shown after the
/// action (Show-InstallationPrompt in v3, Show-ADTInstallationPrompt in v4).
/// </summary>
public abstract class PostPhaseScript : PhaseScript
{
    protected PostPhaseScript(RootFragment psFile, AdtVersion version, string v3Name, string v4Name) : base(psFile, v3Name, v4Name)
    {
        if (Fragment == null)
            return;

        string command = (version == AdtVersion.V3 ? "Show-" : "Show-ADT") + "InstallationPrompt";
        ShowInstallPromptCommand = new ShowInstallPromptCommand(new PsCommand(Fragment, command, new List<string> { command }.AsReadOnly()));
    }

    public ShowInstallPromptCommand ShowInstallPromptCommand { get; }
}
