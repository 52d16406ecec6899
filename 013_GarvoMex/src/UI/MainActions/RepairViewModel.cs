/*
 * Edits the Repair section of the deployment script. It reads and writes that section's script,
 * and the section is editable only when it reports IsMatch. It builds repair commands for .msi,
 * .mst and .exe files using the project's major version. When an installer is added to the
 * installation section, it appends a repair command unless the builder is the exe kind.
 * Main-installer messages reach the base handling only when the located builder is the MSI or MST
 * kind. Adding a repair command notifies no other section.
 */
using System.Collections.Immutable;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using GarvoMex.AppDeployToolkit;
using GarvoMex.Services;
using GarvoMex.UI.Messages;
using GarvoMex.UI.PowerShell;

namespace GarvoMex.UI.MainActions;

internal class RepairViewModel : BaseMainActionViewModel
{
    private static readonly ImmutableHashSet<string> StaticAllowedExtensions = ImmutableHashSet.Create(".msi", ".mst", ".exe");

    public RepairViewModel(ExecuteInstallerCommandBuilderLocator executeInstallerCommandBuilderLocator, OpenDatabaseService openDatabaseService, PowerShellEditorWorkspaceViewModel powerShellEditorWorkspaceViewModel) : base(executeInstallerCommandBuilderLocator, openDatabaseService, powerShellEditorWorkspaceViewModel, "__mw/Deploy-Application-Repair.ps1")
    {
        // Registered in the constructor; the static lambda forwards each message to the private
        // Receive overload below, avoiding a closure over this.
        Messenger.Register<RepairViewModel, InstallerAddedToInstallationMessage>(this, static (recipient, message) => recipient.Receive(message));
    }

    protected override ImmutableHashSet<string> AllowedExtensions => StaticAllowedExtensions;

    protected override void DoRead(AppDeployToolkitProject project, ProjectAction projectAction)
    {
        // Loads the section's current script into the editor; the project action argument plays no
        // part here.
        Script = project.DeployApplicationPs1File.Repair.Script;
    }

    protected override void DoWrite(AppDeployToolkitProject project)
    {
        project.DeployApplicationPs1File.Repair.Script = Script!;
    }

    protected override void DoReset()
    {
        Script = null;
    }

    protected override bool EvaluateIfEditable(AppDeployToolkitProject project)
    {
        return project.DeployApplicationPs1File.Repair.IsMatch;
    }

    /// <summary>
    /// Uses the project's major version so the command matches the toolkit syntax that version
    /// expects.
    /// </summary>
    protected override string BuildCommand(string filePath, IExecuteInstallerCommandBuilder commandBuilder)
    {
        return commandBuilder.BuildRepairCommand(filePath, Project.MajorVersion);
    }

    /// <summary>
    /// Empty: adding a repair command sends nothing on to other sections.
    /// </summary>
    protected override void SendMessage(string filePath, IExecuteInstallerCommandBuilder commandBuilder)
    {
    }

    protected override void Receive(MainInstallerLoadedMessage message)
    {
        // An exe main installer, or any other builder result, is dropped here, so the repair
        // script receives no command for it.
        if (ExecuteInstallerCommandBuilderLocator.FindBuilder(message.FilePath) is MsiExecuteInstallerCommandBuilder or MstExecuteInstallerCommandBuilder)
        {
            base.Receive(message);
        }
    }

    private void Receive(InstallerAddedToInstallationMessage message)
    {
        // Append repair command only if editable and the installer is not an exe.
        if (IsEditable && message.CommandBuilder is not ExeExecuteInstallerCommandBuilder)
        {
            AppendScript(message.FilePath, message.CommandBuilder);
        }
    }
}
