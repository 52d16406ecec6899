using System.IO.Compression;
using System.Xml.Linq;
using GarvoMex.AppDeployToolkit;
using GarvoMex.Extensions;

namespace GarvoMex.Services;

/// <inheritdoc cref="IExecuteInstallerCommandBuilder" />
/// <summary>
///     This is the MSIX package wrapper: Add-AppxPackage installs (and repairs) the package from the
///     Files folder, Remove-AppxPackage removes it by the identity name in its manifest.
///     For more information, visit:
///     https://learn.microsoft.com/en-us/windows/win32/appxpkg/add-appxpackage-powershell
/// </summary>
internal class MsixExecuteInstallerCommandBuilder : IExecuteInstallerCommandBuilder
{
    public string BuildInstallCommand(string filePath, AdtVersion version)
    {
        return BuildAddCommand(filePath, version);
    }

    public string BuildUninstallCommand(string filePath, AdtVersion version)
    {
        return BuildRemoveCommand(filePath, "AppxManifest.xml");
    }

    public string BuildRepairCommand(string filePath, AdtVersion version)
    {
        return BuildAddCommand(filePath, version);
    }

    public virtual string SupportedFileExtension()
    {
        return ".msix";
    }

    public bool RequiresDatabase()
    {
        return false;
    }

    internal static string BuildAddCommand(string filePath, AdtVersion version)
    {
        string filesDirectory = version == AdtVersion.V4 ? "$adtSession.DirFiles" : "$dirFiles";
        return $"Add-AppxPackage -Path (Join-Path -Path {filesDirectory} -ChildPath {ScriptUtils.Quote(Path.GetFileName(filePath))})";
    }

    /// <summary>
    /// Removes the package named by the Identity of the manifest at manifestEntryName in the file.
    /// </summary>
    internal static string BuildRemoveCommand(string filePath, string manifestEntryName)
    {
        using ZipArchive archive = ZipFile.OpenRead(filePath);
        using Stream manifest = archive.GetEntryIgnoreCase(manifestEntryName)?.Open()
            ?? throw new InvalidDataException($"{Path.GetFileName(filePath)} has no {manifestEntryName}.");
        string name = XDocument.Load(manifest).Root?.Elements().FirstOrDefault(element => element.Name.LocalName == "Identity")?.Attribute("Name")?.Value;
        return $"Get-AppxPackage -Name {ScriptUtils.Quote(name)} | Remove-AppxPackage";
    }
}
