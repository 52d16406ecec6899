namespace GarvoMex.AppDeployToolkit;

/// <summary>
/// A pre-phase (pre-install, pre-uninstall, pre-repair) with the welcome, prompt and progress commands it may hold.
/// </summary>
public interface IPreInstallPhaseFragment
{
    bool IsMatch { get; }

    ShowInstallWelcomeCommand ShowInstallWelcomeCommand { get; }

    ShowInstallPromptCommand ShowInstallPromptCommand { get; }

    ShowInstallProgressCommand ShowInstallProgressCommand { get; }
}
