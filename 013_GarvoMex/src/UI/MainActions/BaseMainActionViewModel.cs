/*
 * Turns installer files into lines of an install script and keeps that script in the project's
 * observable state. Files come from drag and drop, from a file picker or from a
 * main-installer-loaded message, and each path goes through the locator's command builder, then
 * AppendScript, then the subclass's SendMessage. When the builder needs the installer's database,
 * the database is opened first and closed only after both steps have run, so subclasses can read
 * it during SendMessage. A workspace change on the PowerShell editor view model also updates
 * EditedFile. Subclasses supply the allowed extensions, the command text and the message to send.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using GarvoMex.AppDeployToolkit;
using GarvoMex.Services;
using SelraTix.WinUI.Commons.Dialogs;
using GarvoMex.UI.DragAndDrop;
using GarvoMex.UI.Messages;
using GarvoMex.UI.PowerShell;
using CommunityToolkit.Mvvm.DependencyInjection;
using SelraTix.Database;
using SelraTix.Commons;

namespace GarvoMex.UI.MainActions {
    /// <summary>
    /// Represents the base view model when an MSI is loaded.
    /// </summary>
    internal abstract partial class BaseMainActionViewModel : AbstractAppDeployToolkitViewModel, IAsyncDropTarget {
        private readonly ExecuteInstallerCommandBuilderLocator _executeInstallerCommandBuilderLocator;
        private readonly OpenDatabaseService _openDatabaseService;
        private readonly PowerShellEditorWorkspaceViewModel _powerShellEditorWorkspaceViewModel;
        /// <summary>
        /// Relative file name joined to the editor workspace path to form EditedFile.
        /// </summary>
        private readonly string _editedFileName;

        [ObservableProperty]
        private string _script;

        [ObservableProperty]
        private string _editedFile;

        public BaseMainActionViewModel(
            ExecuteInstallerCommandBuilderLocator executeInstallerCommandBuilderLocator,
            OpenDatabaseService openDatabaseService,
            PowerShellEditorWorkspaceViewModel powerShellEditorWorkspaceViewModel,
            string editedFileName)
            : base() {

            _executeInstallerCommandBuilderLocator = executeInstallerCommandBuilderLocator;
            _openDatabaseService = openDatabaseService;
            _powerShellEditorWorkspaceViewModel = powerShellEditorWorkspaceViewModel;
            _editedFileName = editedFileName;

            _powerShellEditorWorkspaceViewModel.PropertyChanged += PowerShellEditorWorkspaceViewModel_PropertyChanged;
            Messenger.Register<BaseMainActionViewModel, MainInstallerLoadedMessage>(this, (r, m) => r.Receive(m));
        }

        public PowerShellEditorWorkspaceViewModel PSE => _powerShellEditorWorkspaceViewModel;

        public ExecuteInstallerCommandBuilderLocator ExecuteInstallerCommandBuilderLocator => _executeInstallerCommandBuilderLocator;

        /// <summary>
        /// Accepts the drag as a move only when every dragged item is a path with an allowed
        /// extension and the view model is editable.
        /// </summary>
        public void DragOver(DragInfo dragInfo) {
            if (dragInfo.Data is IEnumerable<string> filePaths && IsFileAllowedForDrop(filePaths)) {
                dragInfo.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Move;
            }
        }

        /// <summary>
        /// Loads each dropped file in turn, switching the window progress indicator on before and
        /// off after each one, even when loading throws.
        /// </summary>
        public async Task DropAsync(DragInfo dragInfo) {
            if (dragInfo.Data is IEnumerable<string> filePaths && IsFileAllowedForDrop(filePaths)) {
                foreach (var filePath in filePaths) {
                    try {
                        Messenger.Send(new RequestWindowProgressMessage(true));
                        await Task.Delay(5);
                        await LoadInstaller(filePath);
                    }
                    finally {
                        Messenger.Send(new RequestWindowProgressMessage(false));
                    }
                }
            }
        }

        protected abstract ImmutableHashSet<string> AllowedExtensions {
            get;
        }

        protected abstract string BuildCommand(string filePath, IExecuteInstallerCommandBuilder commandBuilder);

        /// <summary>
        /// Adds the built command as a new line. For example, Script "A" and command "B" give "A" +
        /// newline + "B". An empty command leaves Script untouched, and an empty Script is replaced
        /// rather than prefixed with a newline.
        /// </summary>
        protected void AppendScript(string filePath, IExecuteInstallerCommandBuilder commandBuilder) {
            string command = BuildCommand(filePath, commandBuilder);
            if (command.IsEmpty()) {
                return;
            }
            if (Script.IsEmpty()) {
                Script = command;
            }
            else {
                Script += Environment.NewLine + command;
            }
        }

        protected abstract void SendMessage(string filePath, IExecuteInstallerCommandBuilder commandBuilder);

        /// <summary>
        /// Changes to EditedFile are not forwarded, so a workspace change alone does not count as a
        /// project modification.
        /// </summary>
        protected override void SendProjectModifiedMessages(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName != nameof(EditedFile)) {
                base.SendProjectModifiedMessages(sender, e);
            }
        }

        /// <summary>
        /// Fills the script from the loaded main installer only when the view is editable and
        /// Script is still empty.
        /// </summary>
        protected virtual void Receive(MainInstallerLoadedMessage message) {
            if (!IsEditable) {
                return;
            }
            if (Script.IsNotEmpty()) {
                // Do not override content when the loaded script already contains elements
                return;
            }
            var commandBuilder = _executeInstallerCommandBuilderLocator.FindBuilder(message.FilePath);
            AppendScript(message.FilePath, commandBuilder);
        }

        /// <summary>
        /// Extensions are lower-cased before lookup, so ".MSI" matches ".msi". A single disallowed
        /// path rejects the whole set, while an empty set passes because All is true for no
        /// elements.
        /// </summary>
        private bool IsFileAllowedForDrop(IEnumerable<string> filePaths) {
            return IsEditable && filePaths.All(path => AllowedExtensions.Contains(Path.GetExtension(path)?.ToLower()));
        }

        [RelayCommand(CanExecute = nameof(CanLoadInstaller))]
        private async Task LoadInstaller() {
            // Offers the allowed extensions sorted alphabetically. If the picker returns null,
            // nothing is loaded.
            var file = await Ioc.Default.GetService<IDialogManager>()!.PickFile([.. AllowedExtensions.OrderBy(ext => ext)]);
            if (file != null) {
                try {
                    Messenger.Send(new RequestWindowProgressMessage(true));
                    await Task.Delay(5);
                    await LoadInstaller(file.Path);
                }
                finally {
                    Messenger.Send(new RequestWindowProgressMessage(false));
                }
            }
        }

        private bool CanLoadInstaller() {
            return IsEditable;
        }

        /// <summary>
        /// openDatabaseFiles stays null when the builder needs no database. If a database is needed
        /// but collection did not complete, the file is skipped entirely.
        /// </summary>
        private async Task LoadInstaller(string filePath) {
            var commandBuilder = _executeInstallerCommandBuilderLocator.FindBuilder(filePath);
            OpenDatabaseFiles? openDatabaseFiles = null;
            if (commandBuilder.RequiresDatabase()) {
                openDatabaseFiles = await _openDatabaseService.CollectDatabaseFiles(filePath.ToSingletonList());
            }

            if (openDatabaseFiles is { CollectionCompleted: true }) {
                try {
                    _openDatabaseService.OpenDatabase(openDatabaseFiles, ProgressCallback.Empty);
                    AppendScript(filePath, commandBuilder);
                    SendMessage(filePath, commandBuilder);
                }
                finally {
                    // Closed only after SendMessage, so subclasses can query the open database
                    // while building their message.
                    MsiDatabaseManager.CloseDatabase();
                }
            }
            else if (openDatabaseFiles == null) {
                AppendScript(filePath, commandBuilder);
                SendMessage(filePath, commandBuilder);
            }
        }

        /// <summary>
        /// Only Workspace changes matter. An empty workspace clears EditedFile; otherwise the
        /// workspace path is combined with the edited file name.
        /// </summary>
        private void PowerShellEditorWorkspaceViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e) {
            if (e.PropertyName == nameof(PowerShellEditorWorkspaceViewModel.Workspace)) {
                if (_powerShellEditorWorkspaceViewModel.Workspace.IsNotEmpty()) {
                    EditedFile = Path.Combine(_powerShellEditorWorkspaceViewModel.Workspace!, _editedFileName);
                }
                else {
                    EditedFile = null!;
                }
            }
        }
    }
}
