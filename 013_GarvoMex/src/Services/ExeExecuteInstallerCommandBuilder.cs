/*
 * Turns an executable's path into one deployment-script line, the same for install, uninstall and
 * repair, with the command form chosen by toolkit version.
 */
using System.IO;
using GarvoMex.AppDeployToolkit;

namespace GarvoMex.Services;

internal class ExeExecuteInstallerCommandBuilder : IExecuteInstallerCommandBuilder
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
        return ".exe";
    }

    public bool RequiresDatabase()
    {
        return false;
    }

    private static string DoBuildCommand(string filePath, AdtVersion version)
    {
        // Only the file name is kept, and each single quote is doubled so it stays literal inside
        // single quotes: x'y.exe becomes 'x''y.exe'.
        string fileName = Path.GetFileName(filePath)?.Replace("'", "''");
        // Only V4 gets Start-ADTProcess; every other version falls to Execute-Process. Both pass
        // empty arguments.
        return version == AdtVersion.V4
            ? $"Start-ADTProcess -FilePath '{fileName}' -ArgumentList \"\""
            : $"Execute-Process -Path '{fileName}' -Parameters \"\"";
    }
}
