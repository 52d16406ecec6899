/*
 * Builds install commands for package and installer files and maps the result to the install
 * section of the project's Deploy-Application script. The base class routes each loaded file here
 * through BuildCommand and SendMessage. SendMessage gathers executables from the open installer
 * database or from the AppX/MSIX package, then broadcasts them with the installer.
 */
using System.Collections.Immutable;
using System.Collections.Generic;
using GarvoMex.AppDeployToolkit;
using GarvoMex.Services;
using GarvoMex.UI.Messages;
using GarvoMex.UI.PowerShell;
using CommunityToolkit.Mvvm.Messaging;
using SelraTix.Database;

namespace GarvoMex.UI.MainActions {
    /// <summary>
    /// Represents the view model for the install action.
    /// </summary>
    internal partial class InstallViewModel : BaseMainActionViewModel {
        /// <summary>
        /// Lower-case entries, because the base class lower-cases each extension before looking it
        /// up here.
        /// </summary>
        private static readonly ImmutableHashSet<string> StaticAllowedExtensions = ImmutableHashSet.Create(
            ".msi", ".msix", ".appx", ".appxbundle", ".msixbundle", ".mst", ".msp", ".exe");

        public InstallViewModel(
            ExecuteInstallerCommandBuilderLocator executeInstallerCommandBuilderLocator,
            OpenDatabaseService openDatabaseService,
            PowerShellEditorWorkspaceViewModel powerShellEditorWorkspaceViewModel)
            : base(executeInstallerCommandBuilderLocator, openDatabaseService, powerShellEditorWorkspaceViewModel, "__mw/Deploy-Application-Install.ps1") {
        }

        protected override ImmutableHashSet<string> AllowedExtensions => StaticAllowedExtensions;

        protected override void DoRead(AppDeployToolkitProject project, ProjectAction projectAction) {
            Script = project.DeployApplicationPs1File.Install.Script;
        }

        protected override void DoWrite(AppDeployToolkitProject project) {
            project.DeployApplicationPs1File.Install.Script = Script;
        }

        protected override void DoReset() {
            Script = null!;
        }

        /// <summary>
        /// Editing is allowed only when the project's install section matches.
        /// </summary>
        protected override bool EvaluateIfEditable(AppDeployToolkitProject project) {
            return project.DeployApplicationPs1File.Install.IsMatch;
        }

        /// <summary>
        /// Passes the project's major version, so the same file can give different command text
        /// depending on the project.
        /// </summary>
        protected override string BuildCommand(string filePath, IExecuteInstallerCommandBuilder commandBuilder) {
            return commandBuilder.BuildInstallCommand(filePath, Project.MajorVersion);
        }

        /// <summary>
        /// Runs while LoadInstaller still holds the database open, so MSI executables can be read.
        /// Package files are searched by builder type, and the message is sent even when no
        /// executables are found.
        /// </summary>
        protected override void SendMessage(string filePath, IExecuteInstallerCommandBuilder commandBuilder) {
            List<string> executablesFound = [];
            if (MsiDatabaseManager.IsDatabaseOpened()) {
                executablesFound.AddRange(ExecutablesSearch.SearchDatabase(MsiDatabaseManager.GetDatabase()));
            }
            if (commandBuilder is MsixExecuteInstallerCommandBuilder or AppXExecuteInstallerCommandBuilder) {
                executablesFound.AddRange(ExecutablesSearch.SearchAppx(filePath));
            }
            if (commandBuilder is MsixBundleExecuteInstallerCommandBuilder or AppXBundleExecuteInstallerCommandBuilder) {
                executablesFound.AddRange(ExecutablesSearch.SearchAppxBundle(filePath));
            }
            Messenger.Send(new InstallerAddedToInstallationMessage(filePath, commandBuilder, executablesFound));
        }
    }
}
