namespace GarvoMex.Services;

/// <inheritdoc cref="IExecuteInstallerCommandBuilder" />
/// <summary>
///     This is the Appx Bundle package wrapper.
///     For more information about the installer and it’s silent switches, visit:
///     https://learn.microsoft.com/en-us/windows/msix/overview#msix-bundle
/// </summary>
internal class AppXBundleExecuteInstallerCommandBuilder : MsixBundleExecuteInstallerCommandBuilder
{
    public override string SupportedFileExtension()
    {
        return ".appxbundle";
    }
}
