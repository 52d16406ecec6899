/*
 * Builds an MSI package from the difference between two captured snapshots. Execute loads both
 * snapshot files and collects their file system and registry differences. It drops entries matched
 * by the configured exclusion settings and copies the rest into an MsiPackage. The package's
 * output path, compression, cabinet layout and platform come from the command-line arguments, and
 * MsiBuilder performs the build. The argument helpers throw UnsupportedCLArgException for missing
 * or unsupported values; because they run while the package is being built, that happens after the
 * diff work but before MsiBuilder is called.
 */
namespace BriroVexCL
{
    using SelraTix.CLBase;
    using SelraTix.Commons;
    using SelraTix.Logging;
    using SelraTix.Msi.Builder;
    using SelraTix.Package;
    using SelraTix.Shared;
    using BriroVex;
    using BriroVex.Exclusions;
    using BriroVex.Services;
    using BriroVex.Snapshots;
    using ProtoBuf;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using static SelraTix.Commons.ObjectExtensions;
    using static SelraTix.Commons.StringExtensions;

    public class BuildMsiCommand : CLCommand
    {
        /// <summary>
        /// The lambda defers the lookup of MrpFilesAndDirectories until a default path is actually
        /// requested, rather than doing it when the class is initialized.
        /// </summary>
        private static readonly Func<string> MsiPathDefaultValueSupplier = () => DependencyManager.Find<MrpFilesAndDirectories>().GenerateRepackMsiPath();
        private static readonly CommandLineArg FirstSnapshotParam = new CommandLineArg("-FirstSnapshot");
        private static readonly CommandLineArg SecondSnapshotParam = new CommandLineArg("-SecondSnapshot");
        /// <summary>
        /// These defaults are text: compression "min" is resolved through CompressionLevelMapping,
        /// and cab size "300" is read as megabytes by GetCabSizeInBytes.
        /// </summary>
        private static readonly CommandLineArg CompressionParam = new CommandLineArg("-Compression", () => "min");
        private static readonly CommandLineArg CabSizeParam = new CommandLineArg("-CabSize", () => "300");
        private static readonly CommandLineArg MsiPathParam = new CommandLineArg("-MsiPath", MsiPathDefaultValueSupplier);
        /// <summary>
        /// These four arguments are presence-only flags with no value; GetCabName and GetPlatform
        /// check them in pairs.
        /// </summary>
        private static readonly CommandLineArg BuildInsideParam = new CommandLineArg("-inside");
        private static readonly CommandLineArg BuildOutsideParam = new CommandLineArg("-outside");
        private static readonly CommandLineArg X86Param = new CommandLineArg("-x86");
        private static readonly CommandLineArg X64Param = new CommandLineArg("-x64");

        /// <summary>
        /// Keys are lower-case and the dictionary uses the default ordinal comparer, so matching is
        /// case-sensitive: "max" is accepted but "Max" is rejected by GetCompressionLevel.
        /// </summary>
        private static readonly IDictionary<string, CompressionLevel> CompressionLevelMapping = new Dictionary<string, CompressionLevel>()
        {
            { "none", CompressionLevel.None },
            { "min", CompressionLevel.Min },
            { "normal", CompressionLevel.Normal },
            { "max", CompressionLevel.Max }
        };


        public override string[] Commands { get => new string[] { "build" }; }

        public override void Execute(string[] args)
        {
            // Track: launch event
            Version ver = Assembly.GetExecutingAssembly().GetName().Version;
            // The launch event is sent before the arguments are checked, so even an invocation
            // with no arguments reports a launch.
            TelemetryProvider.SendLaunchEvent("BriroVex Command Line Build", ver.Major + "." + ver.Minor + "." + ver.Build);

            if (args.IsEmpty())
            {
                throw new UnsupportedCLArgException("No input parameters were provided");
            }

            // The progress lambda captures this variable so that consecutive identical messages
            // are logged only once. For example, the messages A, A, B produce log lines A and B.
            string previousMessage = string.Empty;
            ProgressCallback progressCallback = new ProgressCallback(
                c =>
                {
                    if (!previousMessage.Equals(c.Message))
                    {
                        Logger.Info(c.Message);
                        previousMessage = c.Message;
                    }
                },ProgressCallback.MessageSeverity.Info
            );

            // Ignores the error list and returns true for every batch the builder hands to it.
            bool ErrorCallback(IEnumerable<FileImportError> errors)
            {
                return true;
            }

            string firstSnapshotPath = GetParamValue(args, FirstSnapshotParam);
            string secondSnapshotPath = GetParamValue(args, SecondSnapshotParam);

            // Open snapshot files
            Snapshot firstSnapshot = this.OpenSnapshot(firstSnapshotPath);
            Snapshot secondSnapshot = this.OpenSnapshot(secondSnapshotPath);

            // Calculate file system difference
            progressCallback.SetMessage("Finding file system differences...");
            // Both diff collectors receive the snapshots in the same order, first then second.
            List<FileSnapshot> capturedFileDiff = DependencyManager.Find<FileDiffCollector>().GetDiff(firstSnapshot, secondSnapshot);

            // Exclude folders and files that user provided as a part of options file
            progressCallback.SetMessage("Excluding files...");
            FileSystemExclusionConfig fileExclusionConfig = DependencyManager.Find<FileSystemExclusionConfig>();
            // Only paths left after exclusion are kept, and each is copied into a FileSystemEntry
            // with its source and target paths.
            List<FileSystemEntry> files = new CapturedFileTreeBuilder().Build(capturedFileDiff, fileExclusionConfig)
                .IncludedPaths.Select(fs => new FileSystemEntry { SourcePath = fs.SourcePath, TargetPath = fs.TargetPath }).ToList();

            // Calculate registry difference
            progressCallback.SetMessage("Finding registry differences...");
            List<RegistryImportItem> capturedRegistryDiff = DependencyManager.Find<RegistryDiffCollector>().GetDiff(firstSnapshot, secondSnapshot);

            // Exclude registries that user provided as a part of options file
            progressCallback.SetMessage("Excluding registries...");
            RegistryExclusionConfig registryExclusionConfig = DependencyManager.Find<RegistryExclusionConfig>();
            // Registry items matched by the exclusion config are dropped, and each remaining one
            // is copied into a Registry with its key, name, type and value.
            List<Registry> registries = new CapturedRegistryTreeBuilder().Build(capturedRegistryDiff, registryExclusionConfig)
                .IncludedRegistries
                .Select(reg => new Registry { Key = reg.Key, Name = reg.Name, Type = reg.Type, Value = reg.Value })
                .ToList();

            // Construct and build the MSI package.
            MsiPackage msiPackage = new MsiPackage
            {
                CompressionLevel = this.GetCompressionLevel(GetParamValue(args, CompressionParam)),
                OutputDirectory = Path.GetDirectoryName(GetParamValue(args, MsiPathParam)),
                OutputFileName = Path.GetFileName(GetParamValue(args, MsiPathParam)),
                CabName = this.GetCabName(args),
                CabSizeInBytes = this.GetCabSizeInBytes(args),
                Platform = this.GetPlatform(args),
                FileSystemEntries = files,
                Registries = registries,
            };

            // The builder reports through the de-duplicating progress callback above, so its
            // messages are logged the same way as this method's own messages.
            MsiBuildSettings msiBuildSettings = new MsiBuildSettings
            {
                ProgressCallback = progressCallback,
                HandleFileImportErrorsCallback = ErrorCallback,
            };

            DependencyManager.Find<MsiBuilder>().Build(msiPackage, msiBuildSettings);

            Logger.Info("Build completed successfully");
        }

        /// <summary>
        /// Only a ProtoException from the first attempt leads to the zip attempt. Other errors
        /// there, such as FileNotFoundException for a missing path, propagate unchanged.
        /// </summary>
        private Snapshot OpenSnapshot(string path)
        {
            Logger.Info("Opening snapshot: " + path);

            // Snapshots are saved using protobuf-net.
            // Since MRP V2.2 they are stored as a simple serialized object (it is faster).
            // MRP V2.1 stored them inside zip files (this was slow)
            // By using protobuf-net deserializer we will recognize the file format version:
            // If the file is in V2.2 - it will be deserialized correctly.
            // If the file is in V2.1 - deserialized exception will be thrown
            // In case of V2.1 - we will try to handle it with zip access
            try
            {
                using (FileStream fs = File.OpenRead(path))
                {
                    return Serializer.Deserialize<Snapshot>(fs);
                }

            }
            catch (ProtoException)
            {
                try
                {
                    // Only the first archive entry is read. A file that is not a zip, an archive
                    // with no entries (Entries[0] throws), or unreadable content all end in the
                    // same generic UnsupportedCLArgException.
                    using (var zipStream = File.OpenRead(path))
                    using (var zip = new System.IO.Compression.ZipArchive(zipStream, System.IO.Compression.ZipArchiveMode.Read))
                    using (Stream zipEntryStream = zip.Entries[0].Open())
                    {
                        return Serializer.Deserialize<Snapshot>(zipEntryStream);
                    }

                }
                catch (Exception)
                {
                    throw new UnsupportedCLArgException("Failed to open snapshot.");
                }
            }
        }

        private CompressionLevel GetCompressionLevel(string compressionLevel)
        {
            if (CompressionLevelMapping.TryGetValue(compressionLevel, out CompressionLevel compression))
            {
                return compression;
            }

            throw new UnsupportedCLArgException("Unsupported compression level specified. Allowed values are none, min, normal, max.");
        }

        private string GetCabName(string[] args)
        {
            // In the MSI Media table, a cabinet name starting with '#' refers to a cabinet stored
            // inside the package, which matches -inside; without the '#' the cabinet is a separate
            // file. -inside is checked first, so it wins if both flags are given.
            if (ContainsParam(args, BuildInsideParam))
            {
                return "#Disk.cab";
            }

            if (ContainsParam(args, BuildOutsideParam))
            {
                return "Disk.cab";
            }

            throw new UnsupportedCLArgException("Build method argument must be specified. Supported values are -inside or -outside.");
        }

        private long GetCabSizeInBytes(string[] args)
        {
            string cabSize = GetParamValue(args, CabSizeParam);
            // The value must pass IsNumeric before ToLong is called, and it is treated as
            // megabytes. For example, the default 300 becomes 300 * 1024 * 1024 = 314572800 bytes.
            if (!cabSize.IsNumeric())
            {
                throw new UnsupportedCLArgException("CabSize must be provided as numeric text in MB, for example, -CabSize 300.");
            }

            return cabSize.ToLong() * 1024 * 1024;
        }

        private Platform GetPlatform(string[] args)
        {
            // -x86 is checked first, so when both platform flags are present the package targets
            // x86.
            if (ContainsParam(args, X86Param))
            {
                return Platform.X86;
            }

            if (ContainsParam(args, X64Param))
            {
                return Platform.X64;
            }

            throw new UnsupportedCLArgException("Platform argument must be specified. Supported values are -x86 or -x64.");
        }
    }
}
