using GarvoMex.AppDeployToolkit;

namespace GarvoMex.Services;

/// <summary>
/// Turns an installer file (one extension per builder) into the deployment-script line that
/// installs, uninstalls or repairs it, in the form of the project's toolkit version.
/// </summary>
public interface IExecuteInstallerCommandBuilder
{
    string BuildInstallCommand(string filePath, AdtVersion version);

    string BuildUninstallCommand(string filePath, AdtVersion version);

    string BuildRepairCommand(string filePath, AdtVersion version);

    /// <summary>
    /// The extension of the files it takes, such as ".msi".
    /// </summary>
    string SupportedFileExtension();

    /// <summary>
    /// True when the file's database must be open (OpenDatabaseService) while a command is built.
    /// </summary>
    bool RequiresDatabase();
}
