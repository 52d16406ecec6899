using SelraTix.Logging;

namespace GarvoMex.Services;

/// <inheritdoc cref="IExecuteInstallerCommandBuilder" />
/// <summary>
///     This is the Appx package wrapper.
///     For more information about the installer and it’s silent switches, visit:
///     https://learn.microsoft.com/en-us/windows/win32/appxpkg/add-appxpackage-powershell
/// </summary>
internal class AppXExecuteInstallerCommandBuilder : MsixExecuteInstallerCommandBuilder
{
    public override string SupportedFileExtension()
    {
        return ".appx";
    }
}
