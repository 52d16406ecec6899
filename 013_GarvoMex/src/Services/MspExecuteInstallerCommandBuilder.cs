using GarvoMex.AppDeployToolkit;

namespace GarvoMex.Services;

/// <inheritdoc cref="IExecuteInstallerCommandBuilder" />
/// <summary>
///     Applies a patch from the Files folder: the same line for each action (the app offers patches
///     on the install page only).
/// </summary>
internal class MspExecuteInstallerCommandBuilder : IExecuteInstallerCommandBuilder
{
    public string BuildInstallCommand(string filePath, AdtVersion version)
    {
        return DoBuildCommand(filePath, version);
    }

    public string BuildUninstallCommand(string filePath, AdtVersion version)
    {
        return DoBuildCommand(filePath, version);
    }

    public string BuildRepairCommand(string filePath, AdtVersion version)
    {
        return DoBuildCommand(filePath, version);
    }

    public string SupportedFileExtension()
    {
        return ".msp";
    }

    public bool RequiresDatabase()
    {
        return false;
    }

    private static string DoBuildCommand(string filePath, AdtVersion version)
    {
        string fileName = Path.GetFileName(filePath).Replace("'", "''");
        return version == AdtVersion.V4
            ? $"Start-ADTMspProcess -FilePath '{fileName}'"
            : $"Execute-MSI -Action 'Patch' -Path '{fileName}'";
    }
}
