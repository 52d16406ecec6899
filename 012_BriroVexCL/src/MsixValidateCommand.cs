namespace BriroVexCL
{
    using CsvHelper;
    using SelraTix.CLBase;
    using SelraTix.Commons;
    using SelraTix.Logging;
    using SelraTix.Msi.Builder;
    using SelraTix.Shared;
    using BriroVex;
    using BriroVex.Exclusions;
    using BriroVex.MsixValidation;
    using BriroVex.Services;
    using BriroVex.Snapshots;
    using ProtoBuf;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Reflection;
    using static SelraTix.Commons.StringExtensions;

    public class MsixValidateCommand : CLCommand
    {
        private static readonly CommandLineArg FirstSnapshotParam = new CommandLineArg("-FirstSnapshot");
        private static readonly CommandLineArg SecondSnapshotParam = new CommandLineArg("-SecondSnapshot");
        private static readonly CommandLineArg OutputPathParam = new CommandLineArg("-OutputPath");


        public override string[] Commands { get => new string[] { "msixValidate" }; }

        public override void Execute(string[] args)
        {
            string firstSnapshotPath = GetParamValue(args, FirstSnapshotParam);
            string secondSnapshotPath = GetParamValue(args, SecondSnapshotParam);
            string csvOutputPath = GetParamValue(args, OutputPathParam);

            // Track: launch event
            Version ver = Assembly.GetExecutingAssembly().GetName().Version;
            TelemetryProvider.SendLaunchEvent("BriroVex Command Line MsixValidate", ver.Major + "." + ver.Minor + "." + ver.Build);

            if (args.IsEmpty())
            {
                throw new UnsupportedCLArgException("No input parameters were provided");
            }

            ProgressCallback progressCallback = new ProgressCallback(
                c => Logger.Info(c.Message),
                ProgressCallback.MessageSeverity.Info
            );

            // Load rules
            progressCallback.SetMessage("Loading validation rules...");
            MsixValidationRules rules = DependencyManager.Find<MsixValidationService>().LoadRules().Result;
            if (rules.Error.IsNotEmpty())
            {
                Logger.Info(rules.Error);
            }
            if (rules.Rules == null)
            {
                return;
            }

            // Open snapshot files
            Snapshot firstSnapshot = this.OpenSnapshot(firstSnapshotPath);
            Snapshot secondSnapshot = this.OpenSnapshot(secondSnapshotPath);

            // Calculate file system difference
            progressCallback.SetMessage("Finding file system differences...");
            List<FileSnapshot> capturedFileDiff = DependencyManager.Find<FileDiffCollector>().GetDiff(firstSnapshot, secondSnapshot);

            // Exclude folders and files that user provided as a part of options file
            progressCallback.SetMessage("Excluding files...");
            FileSystemExclusionConfig fileExclusionConfig = DependencyManager.Find<FileSystemExclusionConfig>();
            List<string> files = new CapturedFileTreeBuilder().Build(capturedFileDiff, fileExclusionConfig)
                .IncludedPaths.Select(fs => fs.SourcePath).ToList();

            // Calculate registry difference
            progressCallback.SetMessage("Finding registry differences...");
            List<RegistryImportItem> capturedRegistryDiff = DependencyManager.Find<RegistryDiffCollector>().GetDiff(firstSnapshot, secondSnapshot);

            // Exclude registries that user provided as a part of options file
            progressCallback.SetMessage("Excluding registries...");
            RegistryExclusionConfig registryExclusionConfig = DependencyManager.Find<RegistryExclusionConfig>();
            List<RegistryImportItem> registries = new CapturedRegistryTreeBuilder().Build(capturedRegistryDiff, registryExclusionConfig)
                .IncludedRegistries
                .ToList();


            // Validate files and registries
            progressCallback.SetMessage("Validating...");
            List<MsixValidationResult> validationResult = DependencyManager.Find<MsixValidationService>().Validate(files, registries, rules);
            if (validationResult.IsEmpty())
            {
                Logger.Info("MSIX validation passed. Package is MSIX compatible");
                return;
            }

            // Write file content
            if (StringExtensions.IsEmpty(Path.GetExtension(csvOutputPath)) || Path.GetExtension(csvOutputPath) != ".csv")
            {
                csvOutputPath = Path.ChangeExtension(csvOutputPath, ".csv");
            }

            using (var streamWriter = new StreamWriter(csvOutputPath))
            using (var csvWriter = new CsvWriter(streamWriter, CultureInfo.InvariantCulture, false))
            {
                csvWriter.WriteRecords(validationResult);
            }
            Logger.Info("MSIX validation failed. Package is not MSIX compatible. See validation results in " + csvOutputPath);
        }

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
                    using (var zipStream = File.OpenRead(path))
                    using (var zip = new ZipArchive(zipStream, ZipArchiveMode.Read))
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
    }
}
