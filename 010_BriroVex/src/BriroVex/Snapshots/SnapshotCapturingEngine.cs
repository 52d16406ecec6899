/*
 * Walks the system drive and the main registry hives in parallel and records each non-excluded,
 * readable directory, file, registry key and value into one Snapshot. It then writes the snapshot
 * as a protobuf stream inside a zip archive. Capture starts one task for files and one for the
 * registry on a shared scheduler. From there, each directory or key schedules a further task for
 * each child, and all of them add to the snapshot's concurrent collections. Those nested tasks are
 * not awaited, so Capture polls the scheduler until it stops processing before it serializes.
 * Errors on unreadable paths and keys are swallowed so the walk can continue.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Permissions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using SelraTix.Commons;
using BriroVex.Exclusions;
using ProtoBuf;

namespace BriroVex.Snapshots
{
    public class SnapshotCapturingEngine : ISnapshotCapturingEngine
    {
        /// <summary>
        /// Hives whose top-level subkeys start the registry walk. Each recorded key path begins
        /// with the hive's name, such as HKEY_LOCAL_MACHINE.
        /// </summary>
        private static readonly IEnumerable<RegistryKey> RegistryRoots = new List<RegistryKey>
                                                                             {
                                                                                 Registry.ClassesRoot,
                                                                                 Registry.CurrentConfig,
                                                                                 Registry.CurrentUser,
                                                                                 Registry.LocalMachine,
                                                                                 Registry.Users
                                                                             }.AsReadOnly();

        /// <summary>
        /// Created with Environment.ProcessorCount as its limit and shared by every capture task.
        /// Capture also polls it to learn when the nested tasks have finished.
        /// </summary>
        private readonly LimitedConcurrencyLevelTaskScheduler _taskScheduler;
        private readonly TaskFactory _taskFactory;

        public SnapshotCapturingEngine()
        {
            _taskScheduler = new LimitedConcurrencyLevelTaskScheduler(Environment.ProcessorCount);
            _taskFactory   = new TaskFactory(_taskScheduler);
        }

        /// <summary>
        /// Captures the current state and writes it to snapshotPath, replacing any existing file
        /// there. When progressCallback is given, it only receives the starting message.
        /// </summary>
        public Snapshot Capture(string snapshotPath, ProgressCallback progressCallback = null)
        {
            // The exclusion configs are resolved once here and shared by all tasks of this
            // capture.
            FileSystemExclusionConfig fileExclusionConfig  = DependencyManager.Find<FileSystemExclusionConfig>();
            RegistryExclusionConfig   registryExclusionConfig = DependencyManager.Find<RegistryExclusionConfig>();

            var snapshot = new Snapshot
                           {
                               CreatedOn = DateTime.Now
                           };

            progressCallback?.SetMessage("Capturing current state of the system...");

            Task filesSnapshotTask = _taskFactory.StartNew(() => CaptureFiles(snapshot, fileExclusionConfig));
            Task registrySnapshotTask = _taskFactory.StartNew(() => CaptureRegistry(snapshot, registryExclusionConfig));

            // Only the two top-level tasks are awaited here. The directory and key tasks they
            // spawn keep running after this call returns.
            Task.WaitAll(filesSnapshotTask, registrySnapshotTask);

            // Polls every two seconds until the scheduler's IsProcessing turns false, so every
            // spawned task has added its records before serialization.
            while (_taskScheduler.IsProcessing)
            {
                Thread.Sleep(2000);
            }

            // The raw stream goes to a sibling file with "++" before the extension. For
            // C:\data\snap.bin that is C:\data\snap++.bin, which is also the name of the entry
            // inside the archive.
            var snapshotDir = Path.GetDirectoryName(snapshotPath);
            var snapshotName  = Path.GetFileNameWithoutExtension(snapshotPath) + "++" + Path.GetExtension(snapshotPath);
            var snapshotFullPath = Path.Combine(snapshotDir, snapshotName);

            using (var file = File.Create(snapshotFullPath))
            {
                Serializer.Serialize(file, snapshot);
            }

            // ZipArchiveMode.Create opens the archive as a new file, so an older file at the
            // target path is removed first.
            if (File.Exists(snapshotPath))
            {
                File.Delete(snapshotPath);
            }

            using (ZipArchive archive = ZipFile.Open(snapshotPath, ZipArchiveMode.Create))
            {
                archive.CreateEntryFromFile(snapshotFullPath, snapshotName);
            } 

            // The temporary stream file is discarded after zipping. If it cannot be deleted, the
            // file is left behind but the capture still succeeds.
            try
            {
                File.Delete(snapshotFullPath);
            }
            catch
            {

            }

            GC.Collect();

            return snapshot;
        }

        /// <summary>
        /// The filter keeps only a ready fixed drive whose name equals the root of the system
        /// directory, e.g. C:\ when Environment.SystemDirectory is C:\Windows\system32. Other
        /// drives are not walked.
        /// </summary>
        private void CaptureFiles(Snapshot snapshot, FileSystemExclusionConfig fileExclusionConfig)
        {
            var rootDrives = DriveInfo.GetDrives().Where(x =>
                                                            {
                                                                return x.DriveType == DriveType.Fixed
                                                                       && Path.GetPathRoot(Environment.SystemDirectory) == x.Name
                                                                       && x.IsReady;
                                                            });

            foreach (DriveInfo driveInfo in rootDrives)
            {
                ProcessDirectory(snapshot, driveInfo.RootDirectory.FullName, fileExclusionConfig);
            }
        }

        /// <summary>
        /// Schedules the walk of one directory and returns at once. The scheduled task recurses by
        /// calling this method again for each subdirectory.
        /// </summary>
        private void ProcessDirectory(Snapshot snapshot, string directoryToProcess, FileSystemExclusionConfig fileExclusionConfig)
        {
            _taskFactory.StartNew(() =>
                                    {
                                        // An excluded directory is skipped together with its whole
                                        // subtree, since its children are never scheduled.
                                        if (fileExclusionConfig.IsExcludedAtCapture(directoryToProcess, true))
                                        {
                                            return;
                                        }

                                        // Children are scheduled before this directory's own
                                        // record and files are added, so records reach the bag in
                                        // no fixed order.
                                        IEnumerable<string> directories = GetDirectories(directoryToProcess);

                                        foreach (string subDirectory in directories)
                                        {
                                            ProcessDirectory(snapshot, subDirectory, fileExclusionConfig);
                                        }

                                        // Directory records set IsDirectory to true; the file
                                        // records below leave it false.
                                        var fileSnapshot = new FileSnapshot
                                                          {
                                                              IsDirectory   = true,
                                                              FilePath      = directoryToProcess,
                                                              LastWriteTime = Directory.GetLastWriteTime(directoryToProcess)
                                                          };

                                        snapshot.FileSnapshots.Add(fileSnapshot);

                                        IEnumerable<string> files = GetFiles(directoryToProcess);

                                        foreach (string file in files)
                                        {
                                            // Each file is checked on its own with the flag false,
                                            // so a file can be excluded while its folder is kept.
                                            if (fileExclusionConfig.IsExcludedAtCapture(file, false))
                                            {
                                                continue;
                                            }

                                            fileSnapshot = new FileSnapshot
                                                          {
                                                              FilePath      = file,
                                                              LastWriteTime = File.GetLastWriteTime(file)
                                                          };

                                            snapshot.FileSnapshots.Add(fileSnapshot);
                                        }
                                    });
        }

        /// <summary>
        /// Runs inside the top-level registry task and only schedules one task per top-level subkey
        /// of each hive.
        /// </summary>
        private void CaptureRegistry(Snapshot snapshot, RegistryExclusionConfig registryExclusionConfig)
        {
            foreach (RegistryKey registryRoot in RegistryRoots)
            {
                registryRoot.GetSubKeyNames().ForEach(key => ProcessRegistry(snapshot, registryRoot, key, registryExclusionConfig));
            }
        }

        /// <summary>
        /// keyToProcess is relative to registryRoot, so each level is opened from the hive and its
        /// full path is rebuilt from the hive name, e.g. HKEY_CURRENT_USER\Software\Foo.
        /// </summary>
        private void ProcessRegistry(Snapshot snapshot, RegistryKey registryRoot, string keyToProcess, RegistryExclusionConfig registryExclusionConfig)
        {
            _taskFactory.StartNew(() =>
                                    {
                                        var currentRegistryPath = registryRoot?.ToString() + @"\" + keyToProcess;

                                        // The key-level check passes no value name. An excluded
                                        // key is skipped along with its values and its whole
                                        // subtree.
                                        if (registryExclusionConfig.IsExcludedAtCapture(currentRegistryPath, null, false))
                                        {
                                            return;
                                        }

                                        // A key that cannot be opened yields null, either from
                                        // OpenSubKey or through ExecuteSafe on an exception. Such
                                        // a key and its subtree are left out.
                                        RegistryKey registryKey = ExecuteSafe(() => registryRoot.OpenSubKey(keyToProcess));

                                        if (registryKey != null)
                                        {
                                            // If the subkey names cannot be read, ExecuteSafe
                                            // returns null, and the IsNotEmpty check decides
                                            // whether any recursion happens.
                                            string[] subRegistries = ExecuteSafe(() => registryKey.GetSubKeyNames());

                                            if (subRegistries.IsNotEmpty())
                                            {
                                                subRegistries.ForEach(subKey => ProcessRegistry(snapshot,
                                                                                                registryRoot,
                                                                                                keyToProcess + @"\" + subKey,
                                                                                                registryExclusionConfig));
                                            }

                                            // The key is added to the bag before its values are
                                            // filled in, so this same instance is filled further
                                            // below.
                                            var registrySnapshot = new RegistrySnapshot
                                                                   {
                                                                       Key = currentRegistryPath
                                                                   };

                                            snapshot.RegistrySnapshots.Add(registrySnapshot);

                                            string[] valueNames = ExecuteSafe(() => registryKey.GetValueNames());

                                            if (valueNames.IsNotEmpty())
                                            {
                                                foreach (string valueName in valueNames)
                                                {
                                                    // Each value name is checked again with the flag
                                                    // true, so single values can be dropped from a kept
                                                    // key.
                                                    if (registryExclusionConfig.IsExcludedAtCapture(currentRegistryPath, valueName, true))
                                                    {
                                                        continue;
                                                    }

                                                    // If the kind cannot be read, ExecuteSafe returns
                                                    // default(RegistryValueKind), which is Unknown, and
                                                    // the check below skips the value.
                                                    RegistryValueKind registryValueKind = ExecuteSafe(() => registryKey.GetValueKind(valueName));

                                                    if (registryValueKind != RegistryValueKind.None && registryValueKind != RegistryValueKind.Unknown)
                                                    {
                                                        // DoNotExpandEnvironmentNames keeps expandable
                                                        // strings as stored, so a value holding %SystemRoot%
                                                        // is recorded unexpanded.
                                                        object valueObject = registryKey.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);

                                                        registrySnapshot.Values.Add(valueName, RegistryValue.Create(registryValueKind, valueObject));
                                                    }
                                                }
                                            }

                                            // Releases the subkey handle opened above once its
                                            // subkeys and values have been read.
                                            registryKey.Close();
                                        }
                                    });
        }

        /// <summary>
        /// Returns the subdirectories of rootDirectory, or an empty sequence when the
        /// read-permission demand or the enumeration call throws.
        /// </summary>
        private IEnumerable<string> GetDirectories(string rootDirectory)
        {
            try
            {
                var permission = new FileIOPermission(FileIOPermissionAccess.Read, rootDirectory);
                permission.Demand();

                return Directory.EnumerateDirectories(rootDirectory);
            }
            catch
            {
                
            }

            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Returns the files directly in rootDirectory, or an empty sequence when the
        /// read-permission demand or the enumeration call throws.
        /// </summary>
        private IEnumerable<string> GetFiles(string rootDirectory)
        {
            try
            {
                var permission = new FileIOPermission(FileIOPermissionAccess.Read, rootDirectory);
                permission.Demand();

                return Directory.EnumerateFiles(rootDirectory);
            }
            catch
            {

            }

            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Runs function and swallows any exception, returning default(T) on failure: null for
        /// arrays and keys, Unknown for RegistryValueKind.
        /// </summary>
        private T ExecuteSafe<T>(Func<T> function)
        {
            try
            {
                return function.Invoke();
            }
            catch
            {

            }

            return default;
        }
    }
}
