/*
 * Keeps the script editor page's text in step with the project manager: opening the page loads the
 * script text with SaveScript, and leaving it hands the text back with OpenScript. As a project
 * action processor, it passes every action on to the PowerShell workspace view model and, while
 * the page is selected, writes the text into the project on save. While the page is shown, a
 * PropertyChanged handler sends a ProjectModifiedMessage each time Text changes. EditedFile
 * follows the workspace path joined with the script's relative path, which is captured when a
 * project is populated.
 */
using SelraTix.Commons;
using SelraTix.Package;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using GarvoMex.UI.PowerShell;

namespace GarvoMex.UI.ScriptEditor;

internal partial class ScriptEditorViewModel : ObservableRecipient, IProjectActionProcessor
{
    private readonly IAppDeployToolkitProjectManager _projectManager;
    private readonly PowerShellEditorWorkspaceViewModel _powerShellEditorWorkspaceViewModel;

    [ObservableProperty]
    private string _text;

    [ObservableProperty]
    private string _editedFile;

    private string _editedFileName;
    private bool _isSelected;

    public ScriptEditorViewModel(IAppDeployToolkitProjectManager projectManager, PowerShellEditorWorkspaceViewModel powerShellEditorWorkspaceViewModel)
    {
        _projectManager = projectManager;

        // Listen for changes of the PowerShell workspace.
        _powerShellEditorWorkspaceViewModel = powerShellEditorWorkspaceViewModel;
        _powerShellEditorWorkspaceViewModel.PropertyChanged += PowerShellEditorWorkspaceViewModel_PropertyChanged;
    }

    public PowerShellEditorWorkspaceViewModel PSE => _powerShellEditorWorkspaceViewModel;

    /// <summary>
    /// Processes project actions, used in save operations to trigger save in this and other pages.
    /// </summary>
    /// <param name="args">Arguments</param>
    public void Process(ProjectActionProcessorArgs args)
    {
        // We need to populate the editedFileName variable when the project is opened
        if (args.Action is ProjectAction.Populating)
        {
            // This is recorded on every populate, whether or not the page is selected, because the
            // workspace handler reads it later to build EditedFile.
            _editedFileName = args.Project.FilesAndFolders.ADTScriptRelativePath;
        }

        // This is forwarded before the selection check, so the workspace sees every action even
        // when this page is not shown.
        _powerShellEditorWorkspaceViewModel.Process(args);

        // Only respond if this is the selected page.
        if(_isSelected)
        {
            switch (args.Action)
            {
                case ProjectAction.Saving:
                    // The save is marked as taken, and the current editor text becomes the
                    // project's deployment script content.
                    args.Handled = true;
                    args.Project.DeployApplicationPs1File.Text = Text;
                    break;

                case ProjectAction.Close:
                    _isSelected = false;
                    // After closing, further edits no longer raise modified messages.
                    PropertyChanged -= SendProjectModifiedMessage;
                    break;

                case ProjectAction.Populating:
                    _isSelected = false;
                    break;
            }
        }
    }

    public int Order(ProjectActionProcessorArgs args)
    {
        // HasFlag also matches combined actions that include Saving. Those get the lowest possible
        // value, and every other action gets 0.
        if (args.Action.HasFlag(ProjectAction.Saving))
        {
            return int.MinValue;
        }
        else
        {
            return default;
        }
    }

    /// <summary>
    /// Handles the NavigatedTo event for the page, displaying the data to be edited.
    /// </summary>
    [RelayCommand]
    private void NavigatedTo()
    {
        _isSelected = true;
        // Text is set before the handler is attached, so loading the script does not count as a
        // modification.
        Text = _projectManager.SaveScript();
        PropertyChanged += SendProjectModifiedMessage;
    }

    [RelayCommand]
    private void NavigatedFrom()
    {
        // Only a selected page writes back, so a repeated NavigatedFrom, or one after Close, does
        // not push the text again.
        if (_isSelected)
        {
            _isSelected = false;
            _projectManager.OpenScript(Text);
        }
        // The handler is always detached, even when the page was not selected, so the next
        // NavigatedTo does not attach it a second time.
        PropertyChanged -= SendProjectModifiedMessage;
    }

    private void PowerShellEditorWorkspaceViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(_powerShellEditorWorkspaceViewModel.Workspace))
        {
            // The workspace changed, so update the edited file.
            if (_powerShellEditorWorkspaceViewModel.Workspace.IsNotEmpty())
            {
                // For example, workspace C:\ws and relative path a\b.ps1 give C:\ws\a\b.ps1.
                EditedFile = System.IO.Path.Combine(_powerShellEditorWorkspaceViewModel.Workspace, _editedFileName);
            }
            else
            {
                EditedFile = null;
            }
        }
    }

    private void SendProjectModifiedMessage(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only Text changes mark the project modified. EditedFile changes raise PropertyChanged
        // too but are ignored here.
        if (e.PropertyName == nameof(Text))
        {
            Messenger.Send(new Messages.ProjectModifiedMessage());
        }
    }
}
