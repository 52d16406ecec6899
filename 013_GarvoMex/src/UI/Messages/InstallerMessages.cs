/*
 * The messages that carry an installer between the pages: the main installer read on the General
 * page, and an installer added to the install or the uninstall script. Each carries the processes
 * the installer brings (the pre-action pages add them to the processes to close).
 */
using System.Collections.Immutable;
using GarvoMex.Services;

namespace GarvoMex.UI.Messages;

internal class MainInstallerLoadedMessage(string filePath, IEnumerable<string> executables)
{
    public string FilePath { get; } = filePath;

    public ImmutableList<string> Executables { get; } = executables.ToImmutableList();
}

internal class InstallerAddedToInstallationMessage(string filePath, IExecuteInstallerCommandBuilder commandBuilder, IEnumerable<string> executables)
{
    public string FilePath { get; } = filePath;

    public IExecuteInstallerCommandBuilder CommandBuilder { get; } = commandBuilder;

    public ImmutableList<string> Executables { get; } = executables.ToImmutableList();
}

internal class InstallerAddedToUninstallationMessage(string filePath, IExecuteInstallerCommandBuilder commandBuilder, IEnumerable<string> executables)
{
    public string FilePath { get; } = filePath;

    public IExecuteInstallerCommandBuilder CommandBuilder { get; } = commandBuilder;

    public ImmutableList<string> Executables { get; } = executables.ToImmutableList();
}
