using GarvoMex.AppDeployToolkit;

namespace GarvoMex.Services;

/// <inheritdoc cref="IExecuteInstallerCommandBuilder" />
/// <summary>
///     This is the MSIX bundle wrapper: the commands of a package, with the identity name from the
///     bundle's manifest.
///     For more information, visit:
///     https://learn.microsoft.com/en-us/windows/msix/overview#msix-bundle
/// </summary>
internal class MsixBundleExecuteInstallerCommandBuilder : IExecuteInstallerCommandBuilder
{
    public string BuildInstallCommand(string filePath, AdtVersion version)
    {
        return MsixExecuteInstallerCommandBuilder.BuildAddCommand(filePath, version);
    }

    public string BuildUninstallCommand(string filePath, AdtVersion version)
    {
        return MsixExecuteInstallerCommandBuilder.BuildRemoveCommand(filePath, "AppxMetadata/AppxBundleManifest.xml");
    }

    public string BuildRepairCommand(string filePath, AdtVersion version)
    {
        return MsixExecuteInstallerCommandBuilder.BuildAddCommand(filePath, version);
    }

    public virtual string SupportedFileExtension()
    {
        return ".msixbundle";
    }

    public bool RequiresDatabase()
    {
        return false;
    }
}
