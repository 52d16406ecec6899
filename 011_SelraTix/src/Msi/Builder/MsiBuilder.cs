/*
 * Turns an MsiPackage into a Windows Installer database. Build sorts the package entries into
 * readable files, empty folders and import errors, and lets the settings' callback decide whether
 * errors abort the cabinet step. It then creates the MSI and hands every row to the private
 * Writer, whose constructor creates all tables and standard sequences. The Writer numbers files,
 * components, directories and registry rows from one shared counter and remembers each file's
 * long-name path. Build then groups the sequenced files into size-limited cabinets, writes one
 * Media row per cabinet, packs and optionally embeds them, commits, and picks the result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Deployment.Compression;
using Microsoft.Deployment.Compression.Cab;
using Microsoft.Deployment.WindowsInstaller;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Database.Exceptions;
using SelraTix.Package;
using CabCompressionLevel = Microsoft.Deployment.Compression.CompressionLevel;
using MsiDatabase = Microsoft.Deployment.WindowsInstaller.Database;
using RegistryValueKind = Microsoft.Win32.RegistryValueKind;

namespace SelraTix.Msi.Builder
{
    /// <summary>
    /// Builds an MSI from a package: one feature, a component per file, empty folder and registry
    /// key, the standard sequences, and the files in cabinets (inside or beside the MSI) or, for an
    /// uncompressed package, beside it.
    /// </summary>
    public class MsiBuilder
    {
        /// <summary>
        /// Component attribute bits of the MSI Component table: 256 marks a 64-bit component, and 4
        /// makes KeyPath name a Registry row instead of a File row.
        /// </summary>
        private const int Component64Bit = 256, ComponentRegistryKeyPath = 4;
        /// <summary>
        /// Icon table key of the product icon; the ARPPRODUCTICON property names the same row.
        /// </summary>
        private const string IconName = "ProductIcon.ico";

        // Table, number of primary key columns, then each column with its type (as in .idt files).
        private static readonly string[] Schema =
        {
            "Property 1 Property s72 Value l0",
            "Directory 1 Directory s72 Directory_Parent S72 DefaultDir l255",
            "Component 1 Component s72 ComponentId S38 Directory_ s72 Attributes i2 Condition S255 KeyPath S72",
            "Feature 1 Feature s38 Feature_Parent S38 Title L64 Description L255 Display I2 Level i2 Directory_ S72 Attributes i2",
            "FeatureComponents 2 Feature_ s38 Component_ s72",
            "File 1 File s72 Component_ s72 FileName l255 FileSize i4 Version S72 Language S20 Attributes I2 Sequence i4",
            "Media 1 DiskId i2 LastSequence i4 DiskPrompt L64 Cabinet S255 VolumeLabel S32 Source S72",
            "Registry 1 Registry s72 Root i2 Key l255 Name L255 Value L0 Component_ s72",
            "CreateFolder 2 Directory_ s72 Component_ s72",
            "Icon 1 Name s72 Data v0",
            "InstallExecuteSequence 1 Action s72 Condition S255 Sequence I2",
            "InstallUISequence 1 Action s72 Condition S255 Sequence I2",
            "AdminExecuteSequence 1 Action s72 Condition S255 Sequence I2",
            "AdminUISequence 1 Action s72 Condition S255 Sequence I2",
            "AdvtExecuteSequence 1 Action s72 Condition S255 Sequence I2",
        };

        // The standard actions of each sequence, with their standard numbers.
        private static readonly Dictionary<string, string> Sequences = new Dictionary<string, string>
        {
            ["InstallExecuteSequence"] = "CostInitialize 800 FileCost 900 CostFinalize 1000 InstallValidate 1400 InstallInitialize 1500 "
                + "ProcessComponents 1600 UnpublishFeatures 1800 RemoveRegistryValues 2600 RemoveFiles 3500 RemoveFolders 3600 "
                + "CreateFolders 3700 InstallFiles 4000 WriteRegistryValues 5000 RegisterUser 6000 RegisterProduct 6100 "
                + "PublishFeatures 6300 PublishProduct 6400 InstallFinalize 6600",
            ["InstallUISequence"] = "CostInitialize 800 FileCost 900 CostFinalize 1000 ExecuteAction 1300",
            ["AdminExecuteSequence"] = "CostInitialize 800 FileCost 900 CostFinalize 1000 InstallValidate 1400 InstallInitialize 1500 "
                + "InstallAdminPackage 3900 InstallFiles 4000 InstallFinalize 6600",
            ["AdminUISequence"] = "CostInitialize 800 FileCost 900 CostFinalize 1000 ExecuteAction 1300",
            ["AdvtExecuteSequence"] = "CostInitialize 800 CostFinalize 1000 InstallValidate 1400 InstallInitialize 1500 "
                + "PublishFeatures 6300 PublishProduct 6400 InstallFinalize 6600",
        };

        // Windows folders and the MSI folder properties they become on x86 and x64 (the first match wins).
        private static readonly (Regex Pattern, string X86, string X64)[] KnownFolders = new[]
        {
            (@"Program Files \(x86\)\\Common Files", "CommonFilesFolder", "CommonFilesFolder"),
            (@"Program Files\\Common Files", "CommonFilesFolder", "CommonFiles64Folder"),
            (@"Program Files \(x86\)", "ProgramFilesFolder", "ProgramFilesFolder"),
            (@"Program Files", "ProgramFilesFolder", "ProgramFiles64Folder"),
            (@"(ProgramData|Users\\[^\\]+\\AppData\\Roaming)\\Microsoft\\Windows\\Start Menu\\Programs", "ProgramMenuFolder", "ProgramMenuFolder"),
            (@"ProgramData", "CommonAppDataFolder", "CommonAppDataFolder"),
            (@"Users\\[^\\]+\\AppData\\Roaming", "AppDataFolder", "AppDataFolder"),
            (@"Users\\[^\\]+\\AppData\\Local", "LocalAppDataFolder", "LocalAppDataFolder"),
            (@"Users\\[^\\]+\\Desktop", "DesktopFolder", "DesktopFolder"),
            (@"Windows\\System32", "SystemFolder", "System64Folder"),
            (@"Windows\\SysWOW64", "SystemFolder", "SystemFolder"),
            (@"Windows\\Fonts", "FontsFolder", "FontsFolder"),
            (@"Windows", "WindowsFolder", "WindowsFolder"),
        }.Select(f => (new Regex(@"^[A-Z]:\\" + f.Item1 + @"(?=\\|$)", RegexOptions.IgnoreCase), f.Item2, f.Item3)).ToArray();

        /// <summary>
        /// An 8.3 name: one to eight allowed characters, optionally followed by a dot and one to
        /// three more. FileName uses it to decide whether a name may stand alone.
        /// </summary>
        private static readonly Regex ShortName = new Regex(@"^[A-Za-z0-9_\-!#$%&'(){}~^@]{1,8}(\.[A-Za-z0-9_\-!#$%&'(){}~^@]{1,3})?$");

        /// <summary>
        /// Writes the MSI and returns how the build ended. Every return comes after Commit, so the
        /// MSI is also written when cabinets were skipped or no files were added.
        /// </summary>
        public BuildResult Build(MsiPackage package, MsiBuildSettings settings)
        {
            // A null ProgressCallback is replaced, so the steps below can report without checks.
            ProgressCallback progress = settings.ProgressCallback ?? ProgressCallback.Empty;
            bool compressed = package.CabName.IsNotEmpty();
            // A null OutputDirectory resolves the file name against the current directory; the
            // result is absolute, so its folder can be created below.
            string msiPath = Path.GetFullPath(Path.Combine(package.OutputDirectory ?? "", package.OutputFileName));
            // Separate cabinets and copied uncompressed files go to BuildDirectory, or beside the
            // MSI when BuildDirectory is null.
            string mediaDirectory = package.BuildDirectory ?? Path.GetDirectoryName(msiPath);

            progress.SetMessage("Importing files...");
            var files = new List<(FileSystemEntry Entry, long Size)>();
            var folders = new List<FileSystemEntry>();
            var errors = new List<FileImportError>();
            // A null source or an existing directory becomes a folder to create. Anything else is
            // opened for reading, which both measures its size and proves it can be read. Only
            // IOException and UnauthorizedAccessException become import errors, and such entries
            // are left out of both lists, so the MSI never references them.
            foreach (FileSystemEntry entry in package.FileSystemEntries)
            {
                try
                {
                    // An entry without a source is a new, empty folder.
                    if (entry.SourcePath == null || Directory.Exists(entry.SourcePath))
                    {
                        folders.Add(entry);
                        continue;
                    }

                    using (FileStream stream = File.OpenRead(entry.SourcePath))
                    {
                        files.Add((entry, stream.Length));
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    errors.Add(new FileImportError(entry, ex.Message));
                }
            }

            // The callback runs only when there are errors. A false answer marks the build
            // aborted: the MSI and its Media rows are still written, but packing and copying are
            // skipped.
            bool aborted = errors.Count > 0 && !settings.HandleFileImportErrorsCallback(errors.AsReadOnly());

            Directory.CreateDirectory(Path.GetDirectoryName(msiPath));
            // File.Delete does nothing when no MSI exists yet; an existing one is removed so a new
            // database can be created at the same path.
            File.Delete(msiPath);
            progress.SetMessage("Creating MSI database...");
            using (var db = new MsiDatabase(msiPath, DatabaseOpenMode.Create))
            {
                // The Writer's constructor creates every table, so it must exist before any row is
                // inserted.
                var writer = new Writer(db, package.Platform == Platform.X64);
                writer.WriteProduct(package, compressed);

                progress.SetMessage("Adding files...");
                // Files get File ids and sequence numbers 1..n in list order. Cabinets are filled
                // in the same order, so each Media row's LastSequence can be a running count.
                var sequenced = files.Select(f => (f.Entry, f.Size, Id: writer.AddFile(f.Entry, f.Size))).ToList();
                // Empty folders are added after all files; their directory and component ids
                // continue the shared counter.
                folders.ForEach(f => writer.AddFolder(f.TargetPath));

                progress.SetMessage("Adding registry...");
                writer.AddRegistry(package.Registries);

                // The cabinets: a new one starts where the next file would make the current one outgrow CabSizeInBytes.
                var cabs = new List<List<(FileSystemEntry Entry, long Size, string Id)>>();
                long cabSize = 0;
                foreach (var file in sequenced)
                {
                    // Example with CabSizeInBytes 100 and sizes 60, 50, 30: 60 opens cabinet 1;
                    // 60+50 > 100 opens cabinet 2 with 50; 50+30 = 80 stays there. A file larger
                    // than the limit ends up alone, and a limit of 0 or less keeps everything in
                    // one cabinet.
                    if (cabs.Count == 0 || package.CabSizeInBytes > 0 && cabSize + file.Size > package.CabSizeInBytes)
                    {
                        cabs.Add(new List<(FileSystemEntry, long, string)>());
                        cabSize = 0;
                    }
                    cabs.Last().Add(file);
                    cabSize += file.Size;
                }

                // A leading # means the cabinet is stored as a stream inside the MSI; the # is
                // dropped from the name used on disk.
                bool embedded = compressed && package.CabName.StartsWith("#");
                string cabName = package.CabName?.TrimStart('#');
                int lastSequence = 0;
                for (int i = 0; i < cabs.Count && compressed; i++)
                {
                    // Later cabinets are numbered from 2 before the extension: data.cab,
                    // data2.cab, data3.cab.
                    string name = i == 0 ? cabName : Path.GetFileNameWithoutExtension(cabName) + (i + 1) + Path.GetExtension(cabName);
                    // Running total of files so far: cabinets of 2 and 3 files get LastSequence 2
                    // and 5.
                    lastSequence += cabs[i].Count;
                    // The Media row has DiskId from 1, LastSequence, and the cabinet name with #
                    // kept for embedded ones. It is written before the skip check, so an aborted
                    // or SkipCabBuild build still lists every cabinet.
                    writer.Insert("Media", i + 1, lastSequence, null, (embedded ? "#" : "") + name, null, null);
                    if (aborted || settings.SkipCabBuild)
                    {
                        continue;
                    }

                    // Sources are checked again because they can vanish between import and
                    // packing. The exception leaves the using block before Commit.
                    var missingFiles = cabs[i].Select(f => f.Entry.SourcePath).Where(path => !File.Exists(path)).ToList();
                    if (missingFiles.Count > 0)
                    {
                        throw new CabBuildFilesNotFoundException(missingFiles);
                    }

                    progress.SetMessage("Building CAB " + name + "...");
                    // Embedded cabinets are built in TempDirectory, or in the application temp
                    // folder when it is null, because they only live until they are copied into
                    // the MSI.
                    string cabPath = Path.Combine(embedded ? package.TempDirectory ?? AppTempDirManager.GetTempFileDirPath() : mediaDirectory, name);
                    Directory.CreateDirectory(Path.GetDirectoryName(cabPath));
                    // Each cabinet adds its file count to the total, and the StartFile events
                    // below advance progress one file at a time.
                    progress.AddTotal(cabs[i].Count);
                    // Each file is stored in the cabinet under its File id, the name the installer
                    // looks it up by. The compression level is carried over by enum member name,
                    // so each CompressionLevel member used must exist by name in the cabinet
                    // library's enum, or Enum.Parse throws.
                    new CabInfo(cabPath).PackFiles(null, cabs[i].Select(f => f.Entry.SourcePath).ToList(), cabs[i].Select(f => f.Id).ToList(),
                        (CabCompressionLevel)Enum.Parse(typeof(CabCompressionLevel), package.CompressionLevel.ToString()),
                        (sender, args) =>
                        {
                            if (args.ProgressType == ArchiveProgressType.StartFile)
                            {
                                progress.AddProcessed();
                            }
                        });
                    if (embedded)
                    {
                        // The stream is stored under the name without #, which is what the Media
                        // row's #name refers to; the temporary cabinet file is deleted afterwards.
                        using (var record = new Record(name, new MemoryStream(File.ReadAllBytes(cabPath))))
                        {
                            db.Execute("INSERT INTO `_Streams` (`Name`, `Data`) VALUES (?, ?)", record);
                        }
                        File.Delete(cabPath);
                    }
                }

                // Uncompressed packages, and compressed ones without files, get a single Media row
                // without a cabinet; its LastSequence is the file count, 0 when there are none.
                if (!compressed || cabs.Count == 0)
                {
                    writer.Insert("Media", 1, sequenced.Count, null, null, null, null);
                }

                // Each file goes to mediaDirectory under its long-name layout path, e.g.
                // ProgramFiles64Folder\App\a.exe, overwriting any copy already there.
                if (!compressed && package.CopySourcesToOutput && !aborted)
                {
                    progress.SetMessage("Copying files...");
                    foreach (var file in sequenced)
                    {
                        string target = Path.Combine(mediaDirectory, writer.SourceLayoutPath(file.Id));
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        File.Copy(file.Entry.SourcePath, target, true);
                    }
                }

                progress.SetMessage("Saving MSI...");
                // Rows, streams and summary information are persisted only by this Commit.
                db.Commit();
            }

            // An abort takes precedence. Without files, NoChangesRequiringBuild means there were
            // also no folders and no registry values; otherwise the result is NoFilesAdded.
            if (aborted)
            {
                return BuildResult.CabBuildAborted;
            }

            if (files.Count == 0)
            {
                return folders.Count == 0 && package.Registries.Count == 0 ? BuildResult.NoChangesRequiringBuild : BuildResult.NoFilesAdded;
            }

            return BuildResult.Successful;
        }

        /// <summary>
        /// The rows of one MSI being written.
        /// </summary>
        private class Writer
        {
            private readonly MsiDatabase db;
            private readonly bool x64;
            /// <summary>
            /// Column names of each created table in declaration order; Insert binds its values in
            /// this order.
            /// </summary>
            private readonly Dictionary<string, string[]> columns = new Dictionary<string, string[]>();
            /// <summary>
            /// Directory ids keyed by parent id, backslash and name, ignoring case, so the same
            /// folder reached twice reuses one Directory row.
            /// </summary>
            private readonly Dictionary<string, string> directoryIds = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            /// <summary>
            /// Long-name path of each Directory and File id relative to the source root, where
            /// TARGETDIR is the empty path.
            /// </summary>
            private readonly Dictionary<string, string> layout = new Dictionary<string, string>();
            /// <summary>
            /// Short names already taken in each directory id, compared ignoring case.
            /// </summary>
            private readonly Dictionary<string, HashSet<string>> shortNames = new Dictionary<string, HashSet<string>>();
            /// <summary>
            /// count feeds the ids of every kind (F, C, D, R), so they never collide, while
            /// sequence numbers only File rows. For example, the first file under C:\App in a fresh
            /// Writer gets D1, F2 and C3.
            /// </summary>
            private int count, sequence;

            public Writer(MsiDatabase db, bool x64)
            {
                this.db = db;
                this.x64 = x64;
                // Each schema line becomes a CREATE TABLE. "FeatureComponents 2 Feature_ s38
                // Component_ s72" yields two CHAR NOT NULL columns, both in the primary key,
                // because the number after the table name counts the leading key columns.
                foreach (string[] table in Schema.Select(t => t.Split(' ')))
                {
                    var defs = Enumerable.Range(0, (table.Length - 2) / 2).Select(i => (Name: table[2 + 2 * i], Type: table[3 + 2 * i])).ToList();
                    columns[table[0]] = defs.Select(c => c.Name).ToArray();
                    db.Execute("CREATE TABLE `" + table[0] + "` (" + string.Join(", ", defs.Select(c => "`" + c.Name + "` " + SqlType(c.Type)))
                        + " PRIMARY KEY " + string.Join(", ", defs.Take(int.Parse(table[1])).Select(c => "`" + c.Name + "`")) + ")");
                }
                // Each sequence string alternates action and number; every pair becomes a row with
                // a null condition.
                foreach (var sequence in Sequences)
                {
                    string[] actions = sequence.Value.Split(' ');
                    for (int i = 0; i < actions.Length; i += 2)
                    {
                        Insert(sequence.Key, actions[i], null, int.Parse(actions[i + 1]));
                    }
                }
                // TARGETDIR with DefaultDir SourceDir is the root that every other Directory row
                // descends from.
                Insert("Directory", "TARGETDIR", null, "SourceDir");
                layout["TARGETDIR"] = "";
            }

            /// <summary>
            /// Values must match the table's columns in number and order. A byte[] is wrapped in a
            /// stream so it can fill a binary column such as Icon.Data.
            /// </summary>
            public void Insert(string table, params object[] values)
            {
                using (var record = new Record(values.Select(v => v is byte[] data ? new MemoryStream(data) : v).ToArray()))
                {
                    db.Execute("INSERT INTO `" + table + "` (" + string.Join(", ", columns[table].Select(c => "`" + c + "`"))
                        + ") VALUES (" + string.Join(", ", columns[table].Select(c => "?")) + ")", record);
                }
            }

            public void WriteProduct(MsiPackage package, bool compressed)
            {
                // The product name falls back to the MSI file name without extension, and the
                // version falls back to 1.0.0.
                string productName = package.PackageName.IsNotEmpty() ? package.PackageName : Path.GetFileNameWithoutExtension(package.OutputFileName);
                // ProductCode, UpgradeCode and the package's RevisionNumber are new GUIDs on every
                // build.
                var properties = new Dictionary<string, string>
                {
                    ["ProductName"] = productName,
                    ["ProductVersion"] = package.Version.IsNotEmpty() ? package.Version : "1.0.0",
                    ["Manufacturer"] = package.Publisher,
                    ["ProductCode"] = NewGuid(),
                    ["UpgradeCode"] = NewGuid(),
                    ["ProductLanguage"] = "1033",
                    ["ALLUSERS"] = "1",
                    ["ARPPRODUCTICON"] = package.Icon == null ? null : IconName,
                };
                // Properties without a value are skipped because Property.Value is NOT NULL. This
                // drops ARPPRODUCTICON when there is no icon, and Manufacturer when Publisher is
                // empty.
                properties.Where(p => p.Value.IsNotEmpty()).ForEach(p => Insert("Property", p.Key, p.Value));
                if (package.Icon != null)
                {
                    Insert("Icon", IconName, package.Icon.Data);
                }
                // The only feature: title Complete, Display 1, Level 1, rooted at TARGETDIR; every
                // component joins it through FeatureComponents.
                Insert("Feature", "ProductFeature", null, "Complete", null, 1, 1, "TARGETDIR", 0);

                SummaryInfo summary = db.SummaryInfo;
                summary.CodePage = 1252;
                summary.Title = "Installation Database";
                summary.Subject = productName;
                summary.Author = package.Publisher;
                summary.Keywords = "Installer";
                summary.Comments = "This installer database contains the logic and data required to install " + productName + ".";
                // The template gives platform and language: x64 or Intel, then 1033.
                summary.Template = (x64 ? "x64" : "Intel") + ";1033";
                summary.RevisionNumber = NewGuid();
                summary.CreateTime = summary.LastSaveTime = DateTime.Now;
                // These are standard summary values. PageCount 200 asks for Windows Installer 2.0,
                // and WordCount 2 marks compressed sources, while 0 means uncompressed long names.
                // Security 2 means read-only recommended.
                summary.PageCount = 200;
                summary.WordCount = compressed ? 2 : 0;
                summary.Security = 2;
                summary.CreatingApp = "SelraTix MSI Builder";
            }

            /// <summary>
            /// Slashes are normalised and the target is split at its last backslash; a name with no
            /// folder lands in TARGETDIR. Each file gets its own component keyed on the file.
            /// Example on x86: C:\Program Files\App\a.exe goes to ProgramFilesFolder\App, with
            /// layout ProgramFilesFolder\App\a.exe.
            /// </summary>
            public string AddFile(FileSystemEntry entry, long size)
            {
                string targetPath = entry.TargetPath.Replace('/', '\\');
                int slash = targetPath.LastIndexOf('\\');
                string directory = AddFolderPath(targetPath.Substring(0, Math.Max(slash, 0)));
                string fileName = targetPath.Substring(slash + 1);
                string file = "F" + ++count, component = AddComponent(directory, file, x64 ? Component64Bit : 0);
                Insert("File", file, component, FileName(directory, fileName), (int)size, null, null, 0, ++sequence);
                layout[file] = Path.Combine(layout[directory], fileName);
                return file;
            }

            /// <summary>
            /// The component has a null key path, so the directory itself is the key path. The
            /// CreateFolder row makes the installer create the folder even though it holds no
            /// files.
            /// </summary>
            public void AddFolder(string targetPath)
            {
                string directory = AddFolderPath(targetPath.Replace('/', '\\'));
                Insert("CreateFolder", directory, AddComponent(directory, null, x64 ? Component64Bit : 0));
            }

            public void AddRegistry(IEnumerable<Registry> registries)
            {
                // Root names map back to MSI root numbers by inverting MsiRegRootToRegRoot,
                // ignoring case.
                var roots = MsiDatabaseConstants.MsiRegRootToRegRoot.ToDictionary(r => r.Value, r => r.Key, StringComparer.OrdinalIgnoreCase);
                foreach (var key in registries.GroupBy(r => r.Key, StringComparer.OrdinalIgnoreCase))
                {
                    // A key without a backslash, or with an unknown root before its first
                    // backslash, is skipped without notice.
                    int slash = key.Key.IndexOf('\\');
                    if (slash < 0 || !roots.TryGetValue(key.Key.Substring(0, slash), out int root))
                    {
                        continue;
                    }

                    string component = null;
                    foreach (Registry registry in key)
                    {
                        string id = "R" + ++count;
                        // One component per key is created with the key's first value. Its key
                        // path is that value's Registry row, hence the RegistryKeyPath bit.
                        component = component ?? AddComponent("TARGETDIR", id, ComponentRegistryKeyPath | (x64 ? Component64Bit : 0));
                        // An item with neither name nor value stands for the key alone and is
                        // written with the Registry table's + name and no value. An empty name
                        // becomes null, the key's default value.
                        bool keyOnly = registry.Name == null && registry.Value == null;
                        Insert("Registry", id, root, Escape(key.Key.Substring(slash + 1)), keyOnly ? "+" : Escape(registry.Name.IsEmpty() ? null : registry.Name),
                            keyOnly ? null : RegistryValue(registry), component);
                    }
                }
            }

            /// <summary>
            /// Where the installer looks for an uncompressed file, relative to the MSI (long names).
            /// </summary>
            public string SourceLayoutPath(string file)
            {
                return layout[file];
            }

            /// <summary>
            /// Creates a component with a fresh GUID in the given directory and attaches it to
            /// ProductFeature. keyPath is a File or Registry id, or null for the directory itself.
            /// </summary>
            private string AddComponent(string directory, string keyPath, int attributes)
            {
                string component = "C" + ++count;
                Insert("Component", component, NewGuid(), directory, attributes, null, keyPath);
                Insert("FeatureComponents", "ProductFeature", component);
                return component;
            }

            // The Directory row of a Windows folder path (and of its parents): under a standard folder when it is in one.
            private string AddFolderPath(string path)
            {
                // Only the first matching known folder is used, which is why the more specific
                // patterns come first in KnownFolders; the (?=\\|$) lookahead stops C:\Program
                // Files2 from matching Program Files. The folder's property name serves as both
                // Directory id and name, and the remaining segments hang below it. A path under no
                // known folder loses its drive letter and hangs below TARGETDIR, e.g. D:\Data\X
                // becomes TARGETDIR\Data\X.
                string directory = "TARGETDIR", rest = Regex.Replace(path, @"^[A-Za-z]:", "");
                foreach (var folder in KnownFolders.Where(f => f.Pattern.IsMatch(path)).Take(1))
                {
                    directory = AddDirectory(directory, x64 ? folder.X64 : folder.X86, x64 ? folder.X64 : folder.X86);
                    rest = path.Substring(folder.Pattern.Match(path).Length);
                }
                foreach (string name in rest.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    directory = AddDirectory(directory, name, null);
                }
                return directory;
            }

            private string AddDirectory(string parent, string name, string id)
            {
                // A parent and name seen before, in any case, return the existing id. Otherwise
                // the given id, or a new D id, gets a Directory row with a short|long name and a
                // layout path under its parent's path.
                if (!directoryIds.TryGetValue(parent + "\\" + name, out string directory))
                {
                    directory = directoryIds[parent + "\\" + name] = id ?? "D" + ++count;
                    Insert("Directory", directory, parent, FileName(parent, name));
                    layout[directory] = Path.Combine(layout[parent], name);
                }
                return directory;
            }

            // "short|long", or the name alone when it is a short name itself; short names are unique in their folder.
            private string FileName(string directory, string name)
            {
                if (!shortNames.TryGetValue(directory, out HashSet<string> used))
                {
                    used = shortNames[directory] = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                }
                // A name that is itself 8.3 stands alone unless that short name is already taken
                // in the folder, ignoring case.
                if (ShortName.IsMatch(name) && used.Add(name))
                {
                    return name;
                }

                int dot = name.LastIndexOf('.');
                // The stem is the part before the last dot, with characters other than letters,
                // digits and underscore removed, then upper-cased. The extension is cleaned the
                // same way and keeps at most three characters, and an empty stem becomes _.
                string stem = Regex.Replace(dot > 0 ? name.Substring(0, dot) : name, "[^A-Za-z0-9_]", "").ToUpperInvariant();
                string extension = dot > 0 ? Regex.Replace(name.Substring(dot + 1), "[^A-Za-z0-9_]", "").SafeSubstring(0, 3).ToUpperInvariant() : "";
                for (int i = 1; ; i++)
                {
                    // Example: "Readme First.txt" gives README~1.TXT|Readme First.txt, and a
                    // second such name gets README~2.TXT. From ~10 the stem keeps five characters,
                    // as in READM~10. The loop ends because each i yields a different short name.
                    string shortName = (stem.IsEmpty() ? "_" : stem).SafeSubstring(0, 7 - i.ToString().Length) + "~" + i + (extension.IsEmpty() ? "" : "." + extension);
                    if (used.Add(shortName))
                    {
                        return shortName + "|" + name;
                    }
                }
            }

            private static string SqlType(string type)
            {
                // i4 and I4 map to LONG, other integer types to SHORT, v to OBJECT, and anything
                // else to CHAR of the given length. A lower-case type letter adds NOT NULL, and l
                // or L adds LOCALIZABLE. For example, L64 gives CHAR(64) LOCALIZABLE and i2 gives
                // SHORT NOT NULL.
                string sql = type[0] == 'i' || type[0] == 'I' ? (type == "i4" || type == "I4" ? "LONG" : "SHORT")
                    : type[0] == 'v' ? "OBJECT" : "CHAR(" + type.Substring(1) + ")";
                return sql + (char.IsLower(type[0]) ? " NOT NULL" : "") + (type[0] == 'l' || type[0] == 'L' ? " LOCALIZABLE" : "");
            }

            // The Registry table's form of a value: #x binary, #% expandable, # number, [~] string lists; strings escaped.
            private static string RegistryValue(Registry registry)
            {
                object value = registry.Value;
                // A missing Type is treated as a plain string.
                switch (registry.Type?.Kind ?? RegistryValueKind.String)
                {
                    case RegistryValueKind.String:
                        string text = value?.ToString();
                        // A string that itself starts with # gets a second #, so the installer
                        // does not read it as a number: #5 becomes ##5.
                        return text != null && text.StartsWith("#") ? "#" + Escape(text) : Escape(text);
                    case RegistryValueKind.ExpandString:
                        return "#%" + Escape(value.SafeToString());
                    case RegistryValueKind.DWord:
                        // DWORD values are cut to 32 bits without overflow checking: 4294967295
                        // becomes #-1.
                        return "#" + unchecked((int)Convert.ToInt64(value));
                    case RegistryValueKind.QWord:
                        // The Registry table has no 64-bit number: the value's eight bytes go in as binary.
                        return "#x" + Hex(BitConverter.GetBytes(Convert.ToInt64(value)));
                    case RegistryValueKind.MultiString:
                        // Each string is escaped and surrounded by [~]: a and b give [~]a[~]b[~],
                        // and a null list gives [~][~].
                        return "[~]" + string.Join("[~]", ((IEnumerable<string>)value ?? new string[0]).Select(Escape)) + "[~]";
                    default:
                        // For Binary and any other kind, a value that is not a byte array is
                        // written as an empty #x.
                        return "#x" + Hex(value as byte[] ?? new byte[0]);
                }
            }

            // Brackets in formatted text are written [\[] and [\]].
            private static string Escape(string text)
            {
                // Example: a[1] becomes a[\[]1[\]].
                return text == null ? null : Regex.Replace(text, @"[\[\]]", m => "[\\" + m.Value + "]");
            }

            private static string Hex(byte[] data)
            {
                // Upper-case hex without separators: bytes 1A and 2B give 1A2B.
                return BitConverter.ToString(data).Replace("-", "");
            }

            private static string NewGuid()
            {
                // A braced, upper-case GUID, the form used here for ProductCode, UpgradeCode,
                // ComponentId and the revision number.
                return Guid.NewGuid().ToString("B").ToUpperInvariant();
            }
        }
    }
}
