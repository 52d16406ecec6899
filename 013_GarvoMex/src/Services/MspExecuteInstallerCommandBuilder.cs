using GarvoMex.AppDeployToolkit;

namespace GarvoMex.Services;

/// <inheritdoc cref="IExecuteInstallerCommandBuilder" />
/// <summary>
///     Applies a patch from the Files folder, to install or repair; uninstalling the product removes
///     its patches, so there is no uninstall line.
/// </summary>
internal class MspExecuteInstallerCommandBuilder : IExecuteInstallerCommandBuilder
{
    public string BuildInstallCommand(string filePath, AdtVersion version)
    {
        return DoBuildCommand(filePath, version);
    }

    public string BuildUninstallCommand(string filePath, AdtVersion version)
    {
        return string.Empty;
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
