/*
 * Edits the Uninstall section of the deployment script. It reads and writes that section's script,
 * and the section is editable only when it reports IsMatch. It accepts MSI, transform, exe and app
 * package files, including bundles. Every installer added to the installation section gets an
 * uninstall command appended while the section is editable, with no exe exclusion. After a command
 * is added, SendMessage broadcasts the file, its builder and the executables found in the open MSI
 * database so other listeners can act on them.
 */
using System.Collections.Immutable;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using GarvoMex.AppDeployToolkit;
using SelraTix.Database;
using GarvoMex.Services;
using GarvoMex.UI.Messages;
using GarvoMex.UI.PowerShell;

namespace GarvoMex.UI.MainActions;

internal class UninstallViewModel : BaseMainActionViewModel
{
    private static readonly ImmutableHashSet<string> StaticAllowedExtensions = ImmutableHashSet.Create(".msi", ".msix", ".appx", ".appxbundle", ".msixbundle", ".mst", ".exe");

    public UninstallViewModel(ExecuteInstallerCommandBuilderLocator executeInstallerCommandBuilderLocator, OpenDatabaseService openDatabaseService, PowerShellEditorWorkspaceViewModel powerShellEditorWorkspaceViewModel) : base(executeInstallerCommandBuilderLocator, openDatabaseService, powerShellEditorWorkspaceViewModel, "__mw/Deploy-Application-Uninstall.ps1")
    {
        Messenger.Register<UninstallViewModel, InstallerAddedToInstallationMessage>(this, static (recipient, message) => recipient.Receive(message));
    }

    protected override ImmutableHashSet<string> AllowedExtensions => StaticAllowedExtensions;

    protected override void DoRead(AppDeployToolkitProject project, ProjectAction projectAction)
    {
        Script = project.DeployApplicationPs1File.Uninstall.Script;
    }

    protected override void DoWrite(AppDeployToolkitProject project)
    {
        project.DeployApplicationPs1File.Uninstall.Script = Script!;
    }

    protected override void DoReset()
    {
        Script = null;
    }

    protected override bool EvaluateIfEditable(AppDeployToolkitProject project)
    {
        return project.DeployApplicationPs1File.Uninstall.IsMatch;
    }

    protected override string BuildCommand(string filePath, IExecuteInstallerCommandBuilder commandBuilder)
    {
        return commandBuilder.BuildUninstallCommand(filePath, Project.MajorVersion);
    }

    protected override void SendMessage(string filePath, IExecuteInstallerCommandBuilder commandBuilder)
    {
        // Starts as an empty mutable list, so the message always carries a collection even when no
        // database is open.
        ICollection<string> executables = Enumerable.Empty<string>().ToList();

        // The database is searched only when one is open; otherwise the executables list stays
        // empty.
        if (MsiDatabaseManager.IsDatabaseOpened())
        {
            executables = GarvoMex.Services.ExecutablesSearch.SearchDatabase(MsiDatabaseManager.GetDatabase());
        }

        // Unlike repair, uninstall announces each added command so other sections can respond to
        // it.
        Messenger.Send(new InstallerAddedToUninstallationMessage(filePath, commandBuilder, executables));
    }

    private void Receive(InstallerAddedToInstallationMessage message)
    {
        // Unlike repair, exe installers are not filtered out, so every added installer gets an
        // uninstall command.
        if (IsEditable)
        {
            AppendScript(message.FilePath, message.CommandBuilder);
        }
    }
}
