/*
 * Holds the one current project and its unsaved-changes flag, and drives creating, opening,
 * saving, closing and script syncing for it. Each state change is passed as a ProjectAction to the
 * registered IProjectActionProcessor services, which run in ascending Order until one sets
 * Handled. Operations that would replace or drop the current project first go through
 * CheckIfSaveNeeded, which may ask the user to save and continues only if that save really cleared
 * the modified flag. A save folder chosen by the user is checked against a fixed list of system
 * and user folders, then for a script to overwrite, then for stray contents, before anything is
 * written.
 */
using System;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using SelraTix.Commons;
using SelraTix.WinUI.Commons.Dialogs;
using GarvoMex.AppDeployToolkit;
using GarvoMex.UI.Messages;
using GarvoMex.UI.Navigation;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml.Controls;
using Microsoft.Win32;
using WinRT;

namespace GarvoMex.UI;

internal class AppDeployToolkitProjectManager : IAppDeployToolkitProjectManager
{
    /// <summary>
    /// Built once for the class. Entries made with exact=true block only the folder itself (system
    /// drive root, shared and personal documents, both desktops, user profile), so a subfolder of
    /// them is accepted. Entries made with false block the folder and everything beneath it
    /// (Windows, both Program Files folders, shared application data).
    /// </summary>
    private static readonly ImmutableList<Regex> NotAllowedDirectories = ImmutableList.Create(
        CreateRegexForNotAllowedDirectories(Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.Windows)), true),
        CreateRegexForNotAllowedDirectories(Environment.GetFolderPath(Environment.SpecialFolder.Windows), false),
        CreateRegexForNotAllowedDirectories(Get64bitProgramFilesDir(), false),
        CreateRegexForNotAllowedDirectories(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), false),
        CreateRegexForNotAllowedDirectories(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), false),
        CreateRegexForNotAllowedDirectories(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), true),
        CreateRegexForNotAllowedDirectories(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), true),
        CreateRegexForNotAllowedDirectories(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), true),
        CreateRegexForNotAllowedDirectories(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), true),
        CreateRegexForNotAllowedDirectories(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), true)
    );

    private readonly IDialogManager _dialogManager;
    private readonly MwAppSettings _mwAppSettings;
    private readonly MainWindowNavigationService _mainWindowNavigationService;

    /// <summary>
    /// Null while no project is open; members that need it call ThrowIfNull first.
    /// </summary>
    private AppDeployToolkitProject? _project;
    /// <summary>
    /// Set by every ProjectModifiedMessage; cleared by a full save, New, Open and Close, but not by
    /// a template soft save.
    /// </summary>
    private bool _modified;

    public AppDeployToolkitProjectManager(MwAppSettings mwAppSettings, IDialogManager dialogManager, MainWindowNavigationService mainWindowNavigationService)
    {
        _mwAppSettings = mwAppSettings;
        _dialogManager = dialogManager;
        _mainWindowNavigationService = mainWindowNavigationService;
        // The lambda uses the recipient r rather than capturing this, so the weak registration
        // does not keep the manager alive; Receive then marks the project modified.
        WeakReferenceMessenger.Default.Register<AppDeployToolkitProjectManager, ProjectModifiedMessage>(this, (r, m) =>
        {
            r.Receive(m);
        });
    }

    public async Task New(string template)
    {
        await CheckIfSaveNeeded(async () =>
        {
            try
            {
                _project = AppDeployToolkitProject.New(template);
                // Open processors run before the flag is reset, so any modification flagged while
                // they run is discarded.
                Process(ProjectAction.Open);
                _modified = false;
                _mainWindowNavigationService.Navigate(ViewModelLocator.MainMenuPage);
            }
            catch (InvalidADTProjectException e)
            {
                await _dialogManager.ShowDialogAsync("Invalid project", e.Message, "Ok", null);
            }
        });
    }

    public async Task Open(string? path = null)
    {
        await CheckIfSaveNeeded(async () =>
        {
            // With no path given the user picks a folder; cancelling leaves path empty and nothing
            // is opened. If Open throws, _project keeps the previous project, which may already
            // have been saved by CheckIfSaveNeeded.
            if (path.IsEmpty())
            {
                var folder = await _dialogManager.PickFolder();
                path = folder?.Path;
            }

            if (path.IsNotEmpty())
            {
                try
                {
                    _project = AppDeployToolkitProject.Open(path);
                    _modified = false;
                    Process(ProjectAction.Open);
                    _mainWindowNavigationService.Navigate(ViewModelLocator.MainMenuPage);
                }
                catch (InvalidADTProjectException e)
                {
                    await _dialogManager.ShowDialogAsync("Invalid project", e.Message, "Ok", null);
                }
            }
        });
    }

    /// <summary>
    /// A draft has no folder yet, so it goes through SaveAs; otherwise it writes only when
    /// modified.
    /// </summary>
    public async Task Save()
    {
        ArgumentNullException.ThrowIfNull(_project);
        if (_project!.IsDraft)
        {
            await SaveAs();
        }
        else if (_modified)
        {
            await DoSave();
        }
    }

    /// <summary>
    /// Each check may show a dialog and stop the save. OverwriteProject runs before
    /// CheckIfDirectoryValid, so a folder that already holds the script has been confirmed by the
    /// user and then passes the validity check.
    /// </summary>
    public async Task SaveAs()
    {
        ArgumentNullException.ThrowIfNull(_project);
        var directory = await _dialogManager.PickFolder();
        if (directory == null) return;

        if (!await CheckIfDirectoryAllowed(directory.Path)) return;
        var deployAppFile = Path.Combine(directory.Path, _project!.FilesAndFolders.ADTScriptRelativePath);
        if (!await OverwriteProject(deployAppFile)) return;
        if (!await CheckIfDirectoryValid(deployAppFile)) return;

        await DoSave(directory.Path);

        //prompt to open Files folder if it exists
        var filesDirectory = Path.Combine(directory.Path, "Files");
        // Asked only after a successful save, when the setting is on and a "Files" folder exists
        // in the chosen folder.
        if (_mwAppSettings.PromptToOpenFilesDirectory && Directory.Exists(filesDirectory))
        {
            var content = "It is required to place all installers in the \"Files\" folder. Would you like to open the \"Files\" folder?";
            var result = await _dialogManager.ShowDialogAsync("Files", content, "Yes", "No");
            if (result == ContentDialogResult.Primary)
            {
                using var process = new System.Diagnostics.Process();
                process.StartInfo.FileName = "explorer.exe";
                // Quotes keep a path containing spaces as a single explorer argument.
                process.StartInfo.Arguments = '"' + filesDirectory + '"';
                process.Start();
            }
        }
    }

    /// <summary>
    /// Passes isTemplate, so the contents check runs even when the setting would skip it; the soft
    /// save leaves _modified as it was and raises SoftSaved instead of Saved. Returns false if any
    /// check refuses.
    /// </summary>
    public async Task<bool> SaveAsTemplate(string location)
    {
        ArgumentNullException.ThrowIfNull(_project);
        if (!await CheckIfDirectoryAllowed(location)) return false;
        var deployAppFile = Path.Combine(location, _project!.FilesAndFolders.ADTScriptRelativePath);
        if (!await OverwriteProject(deployAppFile)) return false;
        if (!await CheckIfDirectoryValid(deployAppFile, true)) return false;

        await DoSave(location, true);
        return true;
    }

    /// <summary>
    /// Navigation happens before the Close action, and processors receive args built after _project
    /// was set to null.
    /// </summary>
    public async Task Close()
    {
        ArgumentNullException.ThrowIfNull(_project);
        await CheckIfSaveNeeded(() =>
        {
            _project = null;
            _modified = false;
            _mainWindowNavigationService.Navigate(ViewModelLocator.StartupPage);
            Process(ProjectAction.Close);
        });
    }

    public void OpenScript(string script)
    {
        ArgumentNullException.ThrowIfNull(_project);
        // Replaces the script text, then lets processors read it for ReadScript.
        _project!.DeployApplicationPs1File.Text = script;
        Process(ProjectAction.ReadScript);
    }

    public string SaveScript()
    {
        ArgumentNullException.ThrowIfNull(_project);
        // WriteScript processors run first so they can update the script text before it is written
        // to disk and returned.
        Process(ProjectAction.WriteScript);
        //write file to save to disk
        _project!.DeployApplicationPs1File.Write();
        //return the script to persist it its AppModel
        return _project.DeployApplicationPs1File.Text;
    }

    public AppDeployToolkitProject? GetProject() => _project;

    public bool IsModified() => _modified;

    /// <summary>
    /// Same flow as the private Func&lt;Task&gt; overload, for synchronous actions. After "Save",
    /// the action runs only if _modified became false; for example a cancelled SaveAs folder picker
    /// leaves it true and the action is skipped. Cancel or dismissing the dialog does nothing.
    /// </summary>
    public async Task CheckIfSaveNeeded(Action nextAction)
    {
        if (_modified)
        {
            var result = await _dialogManager.ShowDialogAsync("Unsaved changes", "Do you want to save your changes?", "Save", "No", "Cancel");
            if (result == ContentDialogResult.Primary)
            {
                await Save();
                if (!_modified) nextAction();
            }
            else if (result == ContentDialogResult.Secondary)
            {
                nextAction();
            }
        }
        else
        {
            nextAction();
        }
    }

    /// <summary>
    /// Example: "C:\Windows" escapes to "C:\\Windows"; the non-exact form "C:\\Windows(\\.*)?$"
    /// matches "C:\Windows" and "C:\Windows\Temp" but not "C:\WindowsOld". Matching ignores case.
    /// </summary>
    private static Regex CreateRegexForNotAllowedDirectories(string folderPath, bool exact)
    {
        //escape any regex characters - e.g. backslashes
        string pattern = Regex.Escape(folderPath);
        if (exact)
        {
            //ensure that it matches exactly, not allowing subdirectories or filenames
            pattern += '$';
        }
        else
        {
            //the folder itself and its subdirectories
            //optionally escaped '\' + zero or more characters, until the end of line
            pattern += @"(\\.*)?$";
        }
        return new Regex(pattern, RegexOptions.IgnoreCase);
    }

    private static string Get64bitProgramFilesDir()
    {
        // The 64-bit registry view returns the 64-bit Program Files folder even from a 32-bit
        // process; a missing key gives an empty string.
        using var hklm64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
        using var key = hklm64.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion");
        return key?.GetValue("ProgramFilesDir").SafeToString() ?? string.Empty;
    }

    /// <summary>
    /// Synchronous dispatch only: async processors are filtered out because their Process throws
    /// NotSupportedException. Services are resolved on every call and sorted ascending by Order
    /// (default 0); OrderBy is stable, so equal orders keep the order GetServices returns.
    /// </summary>
    private void Process(ProjectAction state)
    {
        var args = new ProjectActionProcessorArgs(state, _project!);
        var processors = Ioc.Default.GetServices<IProjectActionProcessor>()
            .Where(p => p is not IAsyncProjectActionProcessor)
            .OrderBy(p => p.Order(args));
        foreach (var p in processors)
        {
            p.Process(args);
            // A processor setting Handled stops all later ones for this action.
            if (args.Handled) break;
        }
    }

    /// <summary>
    /// Same ordering as Process, but async processors are included and awaited one at a time before
    /// the next runs.
    /// </summary>
    private async Task ProcessAsync(ProjectAction state)
    {
        var args = new ProjectActionProcessorArgs(state, _project!);
        var processors = Ioc.Default.GetServices<IProjectActionProcessor>()
            .OrderBy(p => p.Order(args));
        foreach (var p in processors)
        {
            //async/await handling
            if (p is IAsyncProjectActionProcessor processorAsync)
            {
                await processorAsync.ProcessAsync(args);
            }
            else
            {
                p.Process(args);
            }

            if (args.Handled) break;
        }
    }

    /// <summary>
    /// Processors see Saving before the write, then Saved (full save, flag cleared) or SoftSaved
    /// (template, flag untouched).
    /// </summary>
    private async Task DoSave(string? path = null, bool softSave = false)
    {
        await ProcessAsync(ProjectAction.Saving);
        _project!.Save(path, softSave);
        if (softSave)
        {
            await ProcessAsync(ProjectAction.SoftSaved);
        }
        else
        {
            _modified = false;
            await ProcessAsync(ProjectAction.Saved);
        }
    }

    private async Task CheckIfSaveNeeded(Func<Task> nextAction)
    {
        if (_modified)
        {
            var result = await _dialogManager.ShowDialogAsync("Unsaved changes", "Do you want to save your changes?", "Save", "No", "Cancel");
            if (result == ContentDialogResult.Primary)
            {
                await Save();
                if (!_modified) await nextAction();
            }
            else if (result == ContentDialogResult.Secondary)
            {
                await nextAction();
            }
        }
        else
        {
            await nextAction();
        }
    }

    private void Receive(ProjectModifiedMessage message)
    {
        // Runs for every message, so processors see Modified even when the flag was already set.
        _modified = true;
        Process(ProjectAction.Modified);
    }

    /// <summary>
    /// The first matching entry decides the message and the result; no match means the folder is
    /// allowed.
    /// </summary>
    private async Task<bool> CheckIfDirectoryAllowed(string directoryPath)
    {
        foreach (var regex in NotAllowedDirectories)
        {
            if (regex.Match(directoryPath).Success)
            {
                var message = string.Empty;
                var regexPattern = regex.ToString();
                // Only subtree entries end with this suffix. Example: "C:\\Windows(\\.*)?$" minus
                // the suffix is "C:\\Windows", which unescapes to "C:\Windows" for the message.
                if (regexPattern.EndsWith(@"(\\.*)?$"))
                {
                    //generate a more readable message for protected directories - remove regex part and unescape all the backslashes
                    var strippedDir = Regex.Unescape(regexPattern[..^@"(\\.*)?$".Length]);
                    message = $"It is not allowed to save the project under \"{strippedDir}\" or any of its subfolders.";
                }
                else
                {
                    message = $"Please create a subfolder for this project. It is not allowed to save the project directly to \"{directoryPath}\".";
                }

                await _dialogManager.ShowErrorAsync("Invalid directory", message);
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Looks only for the project's script file, not other files. "Yes" continues; "No" or
    /// dismissing the dialog stops the save.
    /// </summary>
    private async Task<bool> OverwriteProject(string filePath)
    {
        if (File.Exists(filePath))
        {
            var response = await _dialogManager.ShowDialogAsync("Directory is not empty",
                "The selected directory contains files and they will be overwritten. Do you wish to continue?", "Yes", "No");

            return response == ContentDialogResult.Primary;
        }
        return true;
    }

    private async Task<bool> CheckIfDirectoryValid(string deployAppFile, bool isTemplate = false)
    {
        // should we check if the directory is empty, active only for new projects
        if (!isTemplate && !_mwAppSettings.CheckIfSaveDirectoryIsEmpty) return true;

        // if File.Exists, overwrite will be prompted by the OverwriteProject
        // if File.Exist is false, directory could be empty or have other files - make sure, it meets our criteria
        if (File.Exists(deployAppFile)) return true;
        var projectDirectory = Path.GetDirectoryName(deployAppFile)!;
        // Every entry must be a directory named exactly (case-sensitive) like the files or support
        // files folder; any file fails the check. An empty folder passes because All on no entries
        // is true.
        var emptyOrOnlyAllowedDirs = Directory.EnumerateFileSystemEntries(projectDirectory).All(entry =>
        {
            var dir = Path.GetFileName(entry);
            if (Directory.Exists(entry))
            {
                if (_project!.FilesAndFolders.FilesDirectoryRelativePath.Equals(dir) ||
                    _project.FilesAndFolders.SupportFilesDirectoryRelativePath.Equals(dir))
                {
                    return true;
                }
            }
            return false;
        });
        if (!emptyOrOnlyAllowedDirs)
        {
            await _dialogManager.ShowErrorAsync("Invalid directory", @"Selected directory must either be empty or contain an existing PSADT folder structure.");
        }
        return emptyOrOnlyAllowedDirs;
    }
}
