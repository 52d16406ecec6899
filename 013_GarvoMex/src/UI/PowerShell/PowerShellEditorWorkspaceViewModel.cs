/*
 * Holds the editor state for the open project: the workspace folder, the raw .vscode/settings.json
 * text, the reference script paths and the user snippets JSON, plus the PSES switch. Process takes
 * project open, save and close actions and sets or clears the first three. Messenger messages
 * refresh the snippets and the PSES switch. Order returns int.MaxValue whatever the action.
 */
using System.Collections.Generic;
using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using SelraTix.AppInsights;
using SelraTix.Commons;
using GarvoMex.AppDeployToolkit;
using GarvoMex.Snippets;
using GarvoMex.UI.ScriptExplorer;
using GarvoMex.UI.Settings;

namespace GarvoMex.UI.PowerShell;

/// <summary>
/// Workspace for PowerShell script editor
/// </summary>
internal partial class PowerShellEditorWorkspaceViewModel : ObservableRecipient, IProjectActionProcessor
{
    #region Fields

    /// <summary>
    /// Kept so snippets can be read again whenever a snippets or settings message arrives.
    /// </summary>
    private readonly SnippetsManager _snippetsManager;

    #endregion

    #region Constructors

    public PowerShellEditorWorkspaceViewModel(SnippetsManager snippetsManager, MwAppSettings settings)
    {
        _snippetsManager = snippetsManager;
        // Sets the starting value only; later changes come through SettingsUpdatedMessage.
        UsePSES = settings.EnablePSES;
        Snippets = GetSnippets();

        // Both registrations send their messages to the private Receive overloads below, one
        // overload per message type.
        Messenger.Register<PowerShellEditorWorkspaceViewModel, SnippetsUpdatedMessage>(this, (r, m) => r.Receive(m));
        Messenger.Register<PowerShellEditorWorkspaceViewModel, SettingsUpdatedMessage>(this, (r, m) => r.Receive(m));
    }

    #endregion

    #region Properties

    /// <summary>
    /// Workspace file path property
    /// </summary>
    [ObservableProperty]
    public partial string? Workspace { get; set; }

    /// <summary>
    /// Reference files to provide PowerShellEditorService for script files
    /// </summary>
    [ObservableProperty] public partial List<string>? ReferenceFiles { get; set; }

    /// <summary>
    /// Custom snippets json string
    /// </summary>
    [ObservableProperty]
    public partial string? Snippets { get; set; }

    /// <summary>
    /// Visual Studio code settings .vscode/settings.json
    /// </summary>
    [ObservableProperty]
    public partial string? Settings { get; set; }

    /// <summary>
    /// Determines whether to use PowerShell Editor Services (PSES) in place of LSP module
    /// </summary>
    [ObservableProperty] public partial bool UsePSES { get; set; }

    #endregion

    #region Public Methods

    public void Process(ProjectActionProcessorArgs args)
    {
        switch (args.Action)
        {
            case ProjectAction.Open:
                // Workspace must be set first, because GetSettings and GetReferenceFiles build
                // their paths from it; in the other order they would use the old or null folder.
                Workspace = args.Project.Path;
                Settings = GetSettings();

                ReferenceFiles = GetReferenceFiles(args.Project);
                break;
            case ProjectAction.Saved:
            {
                // Settings and references are re-read only when the saved path differs from the
                // current workspace. A save to the same folder leaves them as they are, so a
                // changed settings.json on disk is not picked up here.
                if (!args.Project.Path.Equals(Workspace))
                {
                    Workspace = args.Project.Path;
                    Settings = GetSettings();

                    ReferenceFiles = GetReferenceFiles(args.Project);
                }
                break;
            }
            case ProjectAction.Close:
                // Close clears only the project state; Snippets and UsePSES keep their values.
                Workspace = null;
                Settings = null;
                ReferenceFiles = null;
                break;
        }
    }

    public int Order(ProjectActionProcessorArgs args)
    {
        return int.MaxValue;
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Read the entire .vscode/settings.json file for the project
    /// </summary>
    /// <returns></returns>
    private string? GetSettings()
    {
        // Returns null when there is no workspace or no settings file. Otherwise it returns the
        // file text as it is, without parsing it.
        if (Workspace.IsEmpty()) return null;

        var settingsFilePath = Path.Combine(Workspace!, ".vscode", "settings.json");
        if (!File.Exists(settingsFilePath)) return null;

        return File.ReadAllText(settingsFilePath);
    }

    /// <summary>
    /// Prepare a JSON string for user snippets
    /// </summary>
    /// <returns></returns>
    private string? GetSnippets()
    {
        return _snippetsManager.ReadJson();
    }

    /// <summary>
    /// Seed reference files on project load
    /// </summary>
    /// <returns></returns>
    private List<string> GetReferenceFiles(AppDeployToolkitProject project)
    {
        var referenceFiles = new List<string>();
        // V3 yields three .ps1 paths under AppDeployToolkit and V4 yields two .psm1 paths. Any
        // other version yields an empty list rather than null. None of the paths are checked for
        // existence.
        if (project.MajorVersion == AdtVersion.V3)
        {
            referenceFiles.Add(Path.Combine(Workspace!, "AppDeployToolkit", "AppDeployToolkitExtensions.ps1"));
            referenceFiles.Add(Path.Combine(Workspace!, "AppDeployToolkit", "AppDeployToolkitHelp.ps1"));
            referenceFiles.Add(Path.Combine(Workspace!, "AppDeployToolkit", "AppDeployToolkitMain.ps1"));
        }
        else if (project.MajorVersion == AdtVersion.V4)
        {
            referenceFiles.Add(Path.Combine(Workspace!, "PSAppDeployToolkit", "PSAppDeployToolkit.psm1"));
            referenceFiles.Add(Path.Combine(Workspace!, "PSAppDeployToolkit.Extensions", "PSAppDeployToolkit.Extensions.psm1"));
        }

        return referenceFiles;
    }

    private void Receive(SnippetsUpdatedMessage message)
    {
        Snippets = GetSnippets();
    }

    private void Receive(SettingsUpdatedMessage message)
    {
        // The early return means that if one message reports both settings as changed, UsePSES is
        // not updated in that call.
        if (message.IsUpdated(nameof(MwAppSettings.UserSnippetsFile)))
        {
            Snippets = GetSnippets();
            return;
        }

        if (message.IsUpdated(nameof(MwAppSettings.EnablePSES)))
        {
            // Reads the new value from the message's Settings, not from the settings object given
            // to the constructor.
            UsePSES = message.Settings.EnablePSES;
        }
    }

    #endregion
}
