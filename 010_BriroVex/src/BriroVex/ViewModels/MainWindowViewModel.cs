/*
 * Drives the first wizard page, which gets two snapshots and then moves the wizard on. Each
 * command either captures the current system or loads a saved .mrps file, stores the path and the
 * Snapshot in the shared MrpVmContext, and then calls the base class's Next. Capturing and loading
 * both run inside a progress-dialog worker, and the result is stored only after that work
 * finishes. At construction it runs WMI queries once to set IsPhysicalPC, which is exposed for
 * binding. The Settings, About and working-directory commands are side actions that leave the
 * context alone.
 */
using MahApps.Metro.Controls.Dialogs;
using SelraTix.Commons;
using SelraTix.Logging;
using SelraTix.Presentation;
using SelraTix.Tpw.Explorer;
using BriroVex.Config;
using BriroVex.Snapshots;
using BriroVex.Views;
using ProtoBuf;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace BriroVex.ViewModels
{
    public class MainWindowViewModel : MrpNavigableViewModel
    {
        private const string SnapshotFileExtension = ".mrps";
        private const string SnapshotFileExtensionDescription = "BriroVex Snapshot (.mrps)|*.mrps;";

        private const string BiosQuery = "SELECT Version, SerialNumber FROM Win32_BIOS";
        private const string ModelQuery = "SELECT Model, Manufacturer FROM Win32_ComputerSystem";

        public MainWindowViewModel()
        {
            CaptureFirstSnapshotCommand = new AsyncCommandDelegate(CaptureFirstSnapshot);
            CaptureSecondSnapshotCommand = new AsyncCommandDelegate(CaptureSecondSnapshot);
            NextOnAfterChangesDoneCommand = new AsyncCommandDelegate(NextOnAfterChangesDone);
            SelectFirstSnapshotCommand = new AsyncCommandDelegate(SelectFirstSnapshot);
            SelectSecondSnapshotCommand = new AsyncCommandDelegate(SelectSecondSnapshot);
            ShowWarningPhysicalPCCommand = new AsyncCommandDelegate(ShowWarningPhysicalPC);
            AboutCommand = new CommandDelegate(ShowAboutWindow);
            OpenMrpRootDirCommand = new CommandDelegate(OpenMrpRootDir);
            OpenSettingsCommand = new CommandDelegate(OpenSettings);
            // Computed once per instance, so both WMI queries run synchronously on the thread that
            // constructs the view model.
            IsPhysicalPC = !IsVirtualMachine();
        }

        public ICommand CaptureFirstSnapshotCommand { get; }
        public ICommand CaptureSecondSnapshotCommand { get; }
        public ICommand NextOnAfterChangesDoneCommand { get; }
        public ICommand SelectFirstSnapshotCommand { get; }
        public ICommand SelectSecondSnapshotCommand { get; }
        public ICommand AboutCommand { get; }
        public ICommand OpenMrpRootDirCommand { get; }
        public ICommand OpenSettingsCommand { get; }
        public ICommand ShowWarningPhysicalPCCommand { get; }

        private string _firstSnapshotPath;
        public string FirstSnapshotPath {
            get => _firstSnapshotPath;
            set => SetProperty(ref _firstSnapshotPath, value);
        }

        private bool _isPhysicalPC;
        public bool IsPhysicalPC {
            get => _isPhysicalPC;
            set => SetProperty(ref _isPhysicalPC, value);
        }

        /// <summary>
        /// This page does no work when its tab is selected, in either direction.
        /// </summary>
        public override async Task HandleTabItemSelected(bool backwards = false) => await Task.CompletedTask;

        /// <summary>
        /// Reads BIOS version and serial from Win32_BIOS and model and manufacturer from
        /// Win32_ComputerSystem, then matches case-sensitive substring markers in them. It returns
        /// true on the first match. Any exception is logged and also returns true, so a failed
        /// probe counts as a virtual machine rather than a physical PC.
        /// </summary>
        private static bool IsVirtualMachine()
        {
            try
            {
                // Start as empty strings so the Contains checks below still run when a query
                // returns no object.
                string biosVersion = string.Empty;
                string manufacturer = string.Empty;
                string biosSerial = string.Empty;
                string model = string.Empty;

                using (var searcher = new ManagementObjectSearcher(BiosQuery))
                using (var collection = searcher.Get())
                using (var biosObj = collection.OfType<ManagementObject>().FirstOrDefault())
                {
                    if (biosObj != null)
                    {
                        biosVersion = biosObj["Version"].SafeToString();
                        biosSerial = biosObj["SerialNumber"].SafeToString();
                    }
                }

                using (var searcher = new ManagementObjectSearcher(ModelQuery))
                using (var collection = searcher.Get())
                using (var modelObj = collection.OfType<ManagementObject>().FirstOrDefault())
                {
                    if (modelObj != null)
                    {
                        model = modelObj["Model"].SafeToString();
                        manufacturer = modelObj["Manufacturer"].SafeToString();
                    }
                }

                // && binds tighter than ||, so this is versionMarker || (manufacturerMarker &&
                // !modelException); for example, manufacturer "Microsoft Corporation" with model
                // "Surface Laptop" does not match here, but the same manufacturer with any other
                // model does.
                if (biosVersion.Contains("VRTUAL") || manufacturer.Contains("Microsoft") && !model.Contains("Surface"))
                {
                    return true;
                }
                if (biosVersion.Contains("A M I"))
                {
                    return true;
                }
                if (biosVersion.Contains("Xen"))
                {
                    return true;
                }
                if (biosSerial.Contains("VMware") || manufacturer.Contains("VMWare"))
                {
                    return true;
                }
                if (biosSerial.Contains("Parallels") || manufacturer.Contains("Parallels"))
                {
                    return true;
                }
                if (model.Contains("Virtual"))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to detect if this system is physical PC or virtual machine.", ex);
                return true;
            }

            return false;
        }

        private async Task CaptureFirstSnapshot()
        {
            var mrpDirs = DependencyManager.Find<MrpFilesAndDirectories>();
            var defaultPath = mrpDirs.GenerateFirstSnapshotName();
            var filePath = WindowManager.SaveFileDialog(SnapshotFileExtension, SnapshotFileExtensionDescription, Path.GetDirectoryName(defaultPath), Path.GetFileName(defaultPath));
            if (filePath.IsNotEmpty())
            {
                var mrpVmContext = DependencyManager.Find<MrpVmContext>();

                // Only the first snapshot updates the bound FirstSnapshotPath property; the second
                // path goes only into the context.
                FirstSnapshotPath = filePath;
                mrpVmContext.FirstSnapshotPath = filePath;
                // Next runs only after Capture has returned, so the context already holds the
                // snapshot when the wizard advances.
                mrpVmContext.FirstSnapshot = await Capture(filePath);

                await Next();
            }
        }

        private async Task CaptureSecondSnapshot()
        {
            var mrpDirs = DependencyManager.Find<MrpFilesAndDirectories>();
            var defaultPath = mrpDirs.GenerateSecondSnapshotName();
            var filePath = WindowManager.SaveFileDialog(SnapshotFileExtension, SnapshotFileExtensionDescription, Path.GetDirectoryName(defaultPath), Path.GetFileName(defaultPath));
            if (filePath.IsNotEmpty())
            {
                var mrpVmContext = DependencyManager.Find<MrpVmContext>();
                mrpVmContext.SecondSnapshotPath = filePath;
                mrpVmContext.SecondSnapshot = await Capture(filePath);

                await Next();
            }
        }

        /// <summary>
        /// Loads an existing snapshot instead of capturing one; the dialog opens in the configured
        /// SnapshotDir after environment variables are expanded.
        /// </summary>
        private async Task SelectFirstSnapshot()
        {
            var mrpConfig = DependencyManager.Find<MrpAppSettingsConfig>();
            var filePath = WindowManager.OpenFileDialog(SnapshotFileExtension, SnapshotFileExtensionDescription, mrpConfig.SnapshotDir.ExpandEnvVars());
            if (filePath.IsNotEmpty())
            {
                var mrpVmContext = DependencyManager.Find<MrpVmContext>();

                FirstSnapshotPath = filePath;
                mrpVmContext.FirstSnapshotPath = filePath;
                mrpVmContext.FirstSnapshot = await OpenSnapshot(filePath);

                await Next();
            }
        }

        private async Task SelectSecondSnapshot()
        {
            var mrpConfig = DependencyManager.Find<MrpAppSettingsConfig>();
            var mrpVmContext = DependencyManager.Find<MrpVmContext>();

            // The dialog starts in the configured snapshot folder, but the folder of the first
            // snapshot wins if that file and its folder still exist. A null or missing first path
            // simply fails File.Exists.
            var dir = mrpConfig.SnapshotDir.ExpandEnvVars();
            if (File.Exists(mrpVmContext.FirstSnapshotPath))
            {
                var newDir = Path.GetDirectoryName(mrpVmContext.FirstSnapshotPath);
                if (Directory.Exists(newDir))
                {
                    dir = newDir;
                }
            }

            var filePath = WindowManager.OpenFileDialog(SnapshotFileExtension, SnapshotFileExtensionDescription, dir);
            if (filePath.IsNotEmpty())
            {
                mrpVmContext.SecondSnapshotPath = filePath;
                mrpVmContext.SecondSnapshot = await OpenSnapshot(filePath);

                await Next();
            }
        }

        private async Task NextOnAfterChangesDone()
        {
            await Next();
        }

        /// <summary>
        /// Shows a progress dialog at once, forwards the engine's progress messages to it, and runs
        /// the capture inside the worker. The result is written to the file at filePath by the
        /// engine and also returned.
        /// </summary>
        private async Task<Snapshot> Capture(string filePath)
        {
            var executor = new WorkerWithProgressDialog();
            executor.ShowProgressImmediately();
            var progress = new ProgressCallback(callback => executor.SetMessage(callback.Message));

            Snapshot snapshot = null;
            await executor.ExecuteAction(() =>
            {
                Thread.Sleep(500); // Give some time for the progress bar to appear as it always shows back
                snapshot = DependencyManager.Find<SnapshotCapturingEngine>().Capture(filePath, progress);
            });

            // Reached only after ExecuteAction completes, so the message appears after the capture
            // has returned.
            await WindowManager.ShowMessageAsync("Snapshot creation was successful.");

            return snapshot;
        }

        /// <summary>
        /// Reads the file first as a raw protobuf Snapshot. Only a ProtoException triggers the
        /// second attempt, which treats the file as a zip and deserializes its first entry. Other
        /// errors from the first attempt, such as a missing file, propagate unchanged.
        /// </summary>
        private async Task<Snapshot> OpenSnapshot(string path)
        {
            var executor = new WorkerWithProgressDialog();
            executor.ShowProgressImmediately();
            executor.SetMessage("Opening snapshot...");

            Snapshot snapshot = null;
            await executor.ExecuteAction(() =>
            {
                try
                {
                    using (var file = File.OpenRead(path))
                    {
                        snapshot = Serializer.Deserialize<Snapshot>(file);
                    }
                }
                catch (ProtoException)
                {
                    // The file is opened again because the first stream was disposed by its using
                    // block.
                    try
                    {
                        using (var file = File.OpenRead(path))
                        using (var archive = new ZipArchive(file, ZipArchiveMode.Read))
                        using (var entryStream = archive.Entries[0].Open())
                        {
                            snapshot = Serializer.Deserialize<Snapshot>(entryStream);
                        }
                    }
                    catch (Exception)
                    {
                        // The inner exception is discarded, so callers see only this generic
                        // message.
                        throw new AppRuntimeException("Failed to open snapshot.");
                    }
                }
                // Reached only when one of the two deserializations succeeded.
                GC.Collect();
            });

            return snapshot;
        }

        private void ShowAboutWindow()
        {
            var vm = DependencyManager.Find<AboutViewModel>();
            WindowManager.CreateWindow<HelpAboutWindow>(vm, true);
            vm.ShowModalWindow();
        }

        private void OpenMrpRootDir()
        {
            // Only IOException is swallowed; other failures from creating the folder or opening
            // Explorer, such as access denial, still propagate.
            try
            {
                // WorkingDir may contain environment variables, so it is expanded before the
                // existence check and creation.
                var mrpPath = DependencyManager.Find<MrpAppSettingsConfig>().WorkingDir.ExpandEnvVars();
                if (!Directory.Exists(mrpPath))
                {
                    Directory.CreateDirectory(mrpPath);
                }

                ExplorerWrapper.OpenWinExplorer(mrpPath);
            }
            catch (IOException)
            {
                // Intentionally Empty
            }
        }

        private void OpenSettings()
        {
            var vm = new SettingsViewModel();
            WindowManager.CreateWindow<SettingsWindow>(vm, true);
            vm.ShowModalWindow();
        }

        private async Task ShowWarningPhysicalPC()
        {
            // The first argument is the dialog title and the second is the body text.
            await WindowManager.ShowMessageAsync("Physical PC detected!", "It is not recommended to use BriroVex on a physical PC. Please use a clean virtual machine to ensure that unnecessary files and registries are not captured within the package. This will ensure that the package is higher quality and will be built faster.");
        }
    }
}
