using GarvoMex.AppDeployToolkit;
using SelraTix.Database;

namespace GarvoMex.Services;

/// <inheritdoc cref="IExecuteInstallerCommandBuilder" />
/// <summary>
///     Installs the open database's MSI with the transform; uninstalls and repairs as for that MSI
///     (the ProductCode is the transformed one).
/// </summary>
internal class MstExecuteInstallerCommandBuilder : MsiExecuteInstallerCommandBuilder
{
    public override string BuildInstallCommand(string filePath, AdtVersion version)
    {
        return BuildFileCommand("Install", MsiDatabaseManager.GetDatabase().FilePath, filePath, version);
    }

    public override string BuildRepairCommand(string filePath, AdtVersion version)
    {
        return base.BuildRepairCommand(MsiDatabaseManager.GetDatabase().FilePath, version);
    }

    public override string SupportedFileExtension()
    {
        return ".mst";
    }
}
