using GarvoMex.AppDeployToolkit;
using SelraTix.Database;

namespace GarvoMex.Services;

/// <inheritdoc cref="IExecuteInstallerCommandBuilder" />
/// <summary>
///     Installs and repairs an MSI from the Files folder, and uninstalls it by the ProductCode of
///     the open database.
/// </summary>
internal class MsiExecuteInstallerCommandBuilder : IExecuteInstallerCommandBuilder
{
    public virtual string BuildInstallCommand(string filePath, AdtVersion version)
    {
        return BuildFileCommand("Install", filePath, null, version);
    }

    public string BuildUninstallCommand(string filePath, AdtVersion version)
    {
        string productCode = ScriptUtils.Quote(MsiDatabaseManager.GetDatabase().FindTable("Property")?.FindRows()
            .Where("Property", "ProductCode").GetSingleResult()?["Value"].ValueAsString());
        return version == AdtVersion.V4
            ? $"Start-ADTMsiProcess -Action Uninstall -ProductCode {productCode}"
            : $"Execute-MSI -Action 'Uninstall' -Path {productCode}";
    }

    public virtual string BuildRepairCommand(string filePath, AdtVersion version)
    {
        return BuildFileCommand("Repair", filePath, null, version);
    }

    public virtual string SupportedFileExtension()
    {
        return ".msi";
    }

    public bool RequiresDatabase()
    {
        return true;
    }

    /// <summary>
    /// The action on the MSI file (by name, from the Files folder), with its transform if given.
    /// </summary>
    internal static string BuildFileCommand(string action, string msiPath, string mstPath, AdtVersion version)
    {
        string msi = ScriptUtils.Quote(Path.GetFileName(msiPath));
        return version == AdtVersion.V4
            ? $"Start-ADTMsiProcess -Action {action} -FilePath {msi}" + (mstPath == null ? "" : $" -Transforms {ScriptUtils.Quote(Path.GetFileName(mstPath))}")
            : $"Execute-MSI -Action '{action}' -Path {msi}" + (mstPath == null ? "" : $" -Transform {ScriptUtils.Quote(Path.GetFileName(mstPath))}");
    }
}
