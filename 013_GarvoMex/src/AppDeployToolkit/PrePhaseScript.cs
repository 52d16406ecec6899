namespace GarvoMex.AppDeployToolkit;

/// <summary>
/// A pre-phase. Its commands are named after the toolkit version (Show-InstallationWelcome in v3,
/// Show-ADTInstallationWelcome in v4) and are kept in the order welcome, prompt, progress.
/// </summary>
public abstract class PrePhaseScript : PhaseScript, IPreInstallPhaseFragment
{
    protected PrePhaseScript(RootFragment psFile, AdtVersion version, string v3Name, string v4Name) : base(psFile, v3Name, v4Name)
    {
        if (Fragment == null)
            return;

        string prefix = version == AdtVersion.V3 ? "Show-" : "Show-ADT";
        var order = new List<string> { prefix + "InstallationWelcome", prefix + "InstallationPrompt", prefix + "InstallationProgress" }.AsReadOnly();
        ShowInstallWelcomeCommand = new ShowInstallWelcomeCommand(new PsCommand(Fragment, order[0], order), version);
        ShowInstallPromptCommand = new ShowInstallPromptCommand(new PsCommand(Fragment, order[1], order));
        ShowInstallProgressCommand = new ShowInstallProgressCommand(new PsCommand(Fragment, order[2], order));
    }

    public ShowInstallWelcomeCommand ShowInstallWelcomeCommand { get; }

    public ShowInstallPromptCommand ShowInstallPromptCommand { get; }

    public ShowInstallProgressCommand ShowInstallProgressCommand { get; }
}

/// <summary>
/// The pre-install phase; it also holds the upgrade actions that remove older versions.
/// </summary>
public class PreInstallScript : PrePhaseScript
{
    public PreInstallScript(RootFragment psFile, AdtVersion version) : base(psFile, version, "PRE-INSTALLATION", "Pre-Install")
    {
        if (Fragment != null)
            Upgrade = version == AdtVersion.V3 ? new V3.UpgradeActions(Fragment) : new V4.UpgradeActions(Fragment);
    }

    public IUpgradeActions Upgrade { get; }
}

public class PreUninstallScript : PrePhaseScript
{
    public PreUninstallScript(RootFragment psFile, AdtVersion version) : base(psFile, version, "PRE-UNINSTALLATION", "Pre-Uninstall")
    {
    }
}

public class PreRepairScript : PrePhaseScript
{
    public PreRepairScript(RootFragment psFile, AdtVersion version) : base(psFile, version, "PRE-REPAIR", "Pre-Repair")
    {
    }
}
