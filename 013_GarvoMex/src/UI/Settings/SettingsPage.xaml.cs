/*
 * Backs the settings page with a view model that loads MwAppSettings into observable fields,
 * writes each changed value back, saves, and broadcasts a SettingsUpdatedMessage when the snippets
 * file or the PSES switch changes. The constructor hooks OnPropertyChanged to both its own changes
 * and those of the registry-key child, so edits in either place are persisted the same way. It
 * also listens for LicenseActivatedMessage so the snippets file can be unlocked. ClearCache asks
 * for confirmation, saves a modified project, closes every other process with the same name,
 * starts a fresh copy with a clear-cache argument and exits. SettingsPage only exposes view models
 * from ViewModelLocator for binding.
 */
using System;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SelraTix.Commons;
using SelraTix.Licensing;
using SelraTix.WinUI.Commons.Dialogs;
using GarvoMex.AppDeployToolkit;
using GarvoMex.UI.Progress;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using WinRT;

namespace GarvoMex.UI.Settings
{
    internal partial class SettingsPageViewModel : ObservableRecipient
    {
        /// <summary>
        /// The settings object must already be loaded, because every field is seeded from it here.
        /// </summary>
        public SettingsPageViewModel(
            MwAppSettings mwAppSettings,
            IDialogManager dialogManager,
            LicenseManager licenseManager,
            IAppDeployToolkitProjectManager appDeployToolkitProjectManager
        )
        {
            // Backing fields are assigned directly instead of through the generated properties,
            // and the handler is attached only at the end, so building the view model writes
            // nothing back and never calls Save.
            _mwAppSettings = mwAppSettings;
            _dialogManager = dialogManager;
            _defaultDetectionMethod = mwAppSettings.DefaultDetectionMethod;
            _registryKeyDetectionMethod = new RegistryKeyDetectionMethodViewModel(
                mwAppSettings,
                dialogManager
            );
            _processesToCloseExclusion = mwAppSettings.ProcessesToCloseExclusion;
            _checkIfSaveDirectoryIsEmpty = mwAppSettings.CheckIfSaveDirectoryIsEmpty;
            _promptToOpenFilesDirectory = mwAppSettings.PromptToOpenFilesDirectory;
            _appDeployToolkitProjectManager = appDeployToolkitProjectManager;
            _licenseManager = licenseManager;
            // Without a license the snippets file shows as empty. Because the field is set
            // directly, the stored path in MwAppSettings is left untouched, and Receive restores
            // it once a license is activated.
            _isLicensed = licenseManager.GetLicense() != null;
            if (!_isLicensed)
            {
                _userSnippetsFile = string.Empty;
            }
            else
            {
                _userSnippetsFile = mwAppSettings.UserSnippetsFile;
            }
            _enablePSES = mwAppSettings.EnablePSES;

            // One handler serves both this object and the registry-key child. It dispatches on the
            // property name alone, so a child change named Key is what updates
            // DetectionRegistryKeyPath.
            PropertyChanged += OnPropertyChanged;
            _registryKeyDetectionMethod.PropertyChanged += OnPropertyChanged;
            // The handler is registered against this instance, so the messenger passes it back as
            // the recipient and the private Receive can be called.
            Messenger.Register<SettingsPageViewModel, LicenseActivatedMessage>(
                this,
                (pageViewModel, msg) => pageViewModel.Receive(msg)
            );
        }

        /// <summary>
        /// The choices come from the static collection on MwAppSettings, not from the instance
        /// passed to the constructor.
        /// </summary>
        public ImmutableList<string> DetectionMethods
        {
            get => MwAppSettings.DetectionMethodsCollection;
        }

        public RegistryKeyDetectionMethodViewModel RegistryKeyDetectionMethod
        {
            get => _registryKeyDetectionMethod;
        }

        /// <summary>
        /// ObservableProperty generates the public property (DefaultDetectionMethod and so on),
        /// which raises PropertyChanged only when the new value differs; that event is what drives
        /// OnPropertyChanged.
        /// </summary>
        [ObservableProperty()]
        [NotNull]
        private string? _defaultDetectionMethod;

        [ObservableProperty()]
        [NotNull]
        private string? _processesToCloseExclusion;

        [ObservableProperty()]
        [NotNull]
        private string? _userSnippetsFile;

        [ObservableProperty()]
        private bool _enablePSES;

        [ObservableProperty()]
        private bool _isLicensed;

        [ObservableProperty()]
        private bool _checkIfSaveDirectoryIsEmpty;

        [ObservableProperty()]
        private bool _promptToOpenFilesDirectory;

        /// <summary>
        /// Generates ChangeUserSnippetsFileCommand. A cancelled picker (null) or an empty path
        /// leaves the current value as it is, while a new path flows through OnPropertyChanged to
        /// be saved and broadcast.
        /// </summary>
        [RelayCommand()]
        private async Task ChangeUserSnippetsFile()
        {
            var file = await this._dialogManager.PickFile([".code-snippets"]);
            if (file != null && file.Path.IsNotEmpty())
            {
                this.UserSnippetsFile = file.Path;
            }
        }

        /// <summary>
        /// These Win32 calls are used to bring another instance's main window forward and ask it to
        /// close.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool PostMessage(nint hWnd, uint msg, nint wParam, nint lParam);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(nint hWnd);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(nint hWnd, int nCmdShow);

        /// <summary>
        /// WM_CLOSE asks a window to close, and SW_RESTORE un-minimizes a window before it is
        /// brought forward.
        /// </summary>
        private const uint WM_CLOSE = 0x0010;
        private const int SW_RESTORE = 9;
        private const int TimeoutMilliseconds = 60000; // Maximum wait time in milliseconds
        private const int CheckInterval = 500; // Delay between checks in milliseconds
        private const string DefaultDetectionRegistryKeyPath = "HKLM\\SOFTWARE\\InstalledApps";

        /// <summary>
        /// Generates ClearCacheCommand. The steps run in order: count instances, confirm (saving a
        /// modified project first), close other instances, start a new process, then end this one.
        /// Returning at any confirmation or cancellation leaves everything running.
        /// </summary>
        [RelayCommand()]
        private async Task ClearCache()
        {
            int currentProcessId;
            string currentProcessName;
            // The project is read before any save so that its draft state and path are available
            // for the relaunch arguments.
            var project = _appDeployToolkitProjectManager.GetProject();
            using (var currentProcess = Process.GetCurrentProcess())
            {
                currentProcessName = currentProcess.ProcessName;
                currentProcessId = currentProcess.Id;
            }
            // Counts processes with this process's name, including this one, and disposes each
            // Process handle. A count above 1 only changes the wording of the prompt.
            var instancesCount = Process.GetProcessesByName(currentProcessName).Sum(process =>
            {
                using (process)
                {
                    return 1;
                }
            });

            if (_appDeployToolkitProjectManager.IsModified())
            {
                string message =
                    "Project must be saved before clearing script editor cache. Do you want to save your changes and reopen GarvoMex?";
                if (instancesCount > 1)
                {
                    message =
                        "All instances of GarvoMex must be closed before clearing cache. Current project will be saved and all other instances will be closed and GarvoMex will be reopened. Do you wish to continue?";
                }
                var dialogResult = await _dialogManager.ShowDialogAsync(
                    "Reopen GarvoMex",
                    message,
                    "Yes",
                    "Cancel"
                );
                if (dialogResult != ContentDialogResult.Primary)
                {
                    return;
                }
                // The project is saved only after the user agrees; on Cancel nothing is saved or
                // closed.
                await this._appDeployToolkitProjectManager.Save();
            }
            else
            {
                string message =
                    "It is required to close GarvoMex to clear the script editor cache. Do you wish to continue?";
                if (instancesCount > 1)
                {
                    message =
                        "It is required to close all instances of GarvoMex to clear the script editor cache. Do you wish to continue?";
                }
                var dialogResult = await _dialogManager.ShowDialogAsync(
                    "Reopen GarvoMex",
                    message,
                    "Yes",
                    "No"
                );

                if (dialogResult != ContentDialogResult.Primary)
                {
                    return;
                }
            }

            // The process list is queried again after the dialog, since instances may have started
            // or exited while it was open.
            var otherProcesses = Process
                .GetProcessesByName(currentProcessName)
                .Where(p => p.Id != currentProcessId)
                .ToArray();

            if (otherProcesses.Length > 0)
            {
                // The closing and waiting run inside a progress dialog, which supplies the
                // cancellation token checked below.
                var progressDialog = new ProgressDialogViewModel((progressCallback) =>
                {
                    progressCallback.SetMessage("Closing other instances of GarvoMex...");
                    progressCallback.AsIndeterminate(true);
                    foreach (var process in otherProcesses)
                    {
                        // Processes without a main window get no close message; the loop below
                        // only waits for them.
                        if (process.MainWindowHandle != IntPtr.Zero)
                        {
                            // The window is restored and brought forward before WM_CLOSE is
                            // posted. PostMessage does not wait for the other instance to react.
                            ShowWindow(process.MainWindowHandle, SW_RESTORE);
                            SetForegroundWindow(process.MainWindowHandle);
                            PostMessage(process.MainWindowHandle, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                        }
                        // This empty using block only disposes the Process handle, since the
                        // window handle has already been used.
                        using (process)
                        { }
                    }

                    //Ensure other instances are closed
                    var stopwatch = Stopwatch.StartNew();
                    bool instancesExist;
                    // Polls every CheckInterval until no other process with the same name remains
                    // or the timeout passes. With 500 ms and 60000 ms that is at most about 120
                    // checks, and each check disposes the Process objects it enumerates.
                    do
                    {
                        Task.Delay(CheckInterval).Wait();

                        // A cancel returns without throwing, and the caller checks the same token
                        // before relaunching.
                        if (progressCallback.CancellationToken.IsCancellationRequested)
                        {
                            return;
                        }

                        instancesExist = Process
                            .GetProcessesByName(currentProcessName)
                            .Any(process =>
                            {
                                using (process)
                                {
                                    return process.Id != currentProcessId;
                                }
                            });
                    } while (instancesExist && stopwatch.ElapsedMilliseconds < TimeoutMilliseconds);

                    // If other instances are still present after the timeout, the progress work
                    // ends with an AppRuntimeException instead of returning normally.
                    if (instancesExist)
                    {
                        throw new AppRuntimeException(
                            "Unable to close other instances of GarvoMex to clear script editor cache."
                        );
                    }
                });
                await _dialogManager.ShowProgressDialogAsync(progressDialog);
                // This second check is needed because a cancelled wait returns normally from the
                // progress work.
                if (progressDialog.ProgressCallback.CancellationToken.IsCancellationRequested)
                {
                    return;
                }
            }
            // Launch new instance
            using (var process = new Process())
            {
                // Starts the same executable with the clear-cache switch. For a non-draft project
                // it also appends the open switch and the quoted full path of the ADT script
                // (project path combined with the script's relative path), so that project reopens
                // in the new instance.
                process.StartInfo.FileName = Environment.ProcessPath;
                var arguments = MainWindowViewModel.ClearCacheCommand;
                if (!project.IsDraft)
                {
                    arguments += $" {MainWindowViewModel.OpenCommand} \"{Path.Combine(project.Path, project.FilesAndFolders.ADTScriptRelativePath)}\"";
                }
                process.StartInfo.Arguments = arguments;
                process.Start();
            }
            // Ends this instance with exit code 0 right after starting the new one, without
            // waiting for it.
            Environment.Exit(0);
        }

        /// <summary>
        /// Maps each changed property name to its MwAppSettings field. Save runs after every
        /// notification, even for names with no mapping such as IsLicensed or other properties of
        /// the registry-key child. Only UserSnippetsFile and EnablePSES produce a
        /// SettingsUpdatedMessage, and it is sent after Save.
        /// </summary>
        private void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            SettingsUpdatedMessage? message = null;
            if (e.PropertyName == nameof(DefaultDetectionMethod))
            {
                this._mwAppSettings.DefaultDetectionMethod = DefaultDetectionMethod;
            }
            else if (e.PropertyName == nameof(RegistryKeyDetectionMethod.Key))
            {
                this._mwAppSettings.DetectionRegistryKeyPath = RegistryKeyDetectionMethod.Key;
            }
            else if (e.PropertyName == nameof(ProcessesToCloseExclusion))
            {
                this._mwAppSettings.ProcessesToCloseExclusion = this.ProcessesToCloseExclusion;
            }
            else if (e.PropertyName == nameof(UserSnippetsFile))
            {
                this._mwAppSettings.UserSnippetsFile = this.UserSnippetsFile;
                message = new SettingsUpdatedMessage(_mwAppSettings, nameof(UserSnippetsFile));
            }
            else if (e.PropertyName == nameof(EnablePSES))
            {
                this._mwAppSettings.EnablePSES = this.EnablePSES;
                message = new SettingsUpdatedMessage(_mwAppSettings, nameof(EnablePSES));
            }
            else if (e.PropertyName == nameof(CheckIfSaveDirectoryIsEmpty))
            {
                this._mwAppSettings.CheckIfSaveDirectoryIsEmpty = this.CheckIfSaveDirectoryIsEmpty;
            }
            else if (e.PropertyName == nameof(PromptToOpenFilesDirectory))
            {
                this._mwAppSettings.PromptToOpenFilesDirectory = PromptToOpenFilesDirectory;
            }

            this._mwAppSettings.Save();
            if (message != null)
            {
                Messenger.Send(message);
            }
        }

        /// <summary>
        /// On license activation, recomputes IsLicensed and reloads the stored snippets path. If
        /// that differs from the empty value shown, the setter triggers OnPropertyChanged, which
        /// saves and broadcasts it.
        /// </summary>
        private void Receive(LicenseActivatedMessage message)
        {
            IsLicensed = this._licenseManager.GetLicense() != null;
            UserSnippetsFile = _mwAppSettings.UserSnippetsFile;
        }

        private readonly MwAppSettings _mwAppSettings;
        private readonly IDialogManager _dialogManager;
        private readonly LicenseManager _licenseManager;
        private readonly IAppDeployToolkitProjectManager _appDeployToolkitProjectManager;
        private readonly RegistryKeyDetectionMethodViewModel _registryKeyDetectionMethod;
    }
}

namespace GarvoMex.UI.Settings
{
    /// <summary>
    /// The settings page: every setting of MwAppSettings, clearing the script editor cache, and the
    /// about section (licence activation).
    /// </summary>
    public sealed partial class SettingsPage : Page
    {
        public SettingsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each property returns whatever ViewModelLocator holds at the time of access; the page
        /// creates none of these view models itself.
        /// </summary>
        internal SettingsPageViewModel ViewModel => ViewModelLocator.Settings;

        internal AboutAppViewModel AboutApp => ViewModelLocator.AboutApp;

        internal GarvoMex.UI.Updates.UpdatesDialogViewModel Updates => ViewModelLocator.Updates;
    }
}
