namespace BriroVexCL
{
    using SelraTix.CLBase;
    using SelraTix.Commons;
    using SelraTix.Logging;
    using BriroVex;
    using BriroVex.Config;          
    using BriroVex.Snapshots;
    using System;
    using System.IO;
    using static SelraTix.Commons.ObjectExtensions;
    using static SelraTix.Commons.StringExtensions;

    public class CaptureSnapshotsCommand : CLCommand
    {
        private const string DefaultSnapshotName = "Snapshot_{0:ddMMyy_Hmmss}.mrps"; // Snapshot date format: day-month-year_hour-minute-second.mrps

        public override string[] Commands { get => new string[] { "capture" }; }

        public override void Execute(string[] args)
        {
            // parse/generate snapshot path 
            string snapshotPath = this.ExtractPath(args);

            // create a progress callback for snapshot capturing engine
            ProgressCallback progressCallback = new ProgressCallback(
                c => Logger.Info(c.Message),
                ProgressCallback.MessageSeverity.Info
            );

            Logger.Info("Starting to capture snapshot at: " + snapshotPath);
            DependencyManager.Find<SnapshotCapturingEngine>().Capture(snapshotPath, progressCallback);
            Logger.Info("Snapshot capturing completed successfuly");
        }

        private string ExtractPath(string[] args)
        {
            if (args.Length > 1)
            {
                // if a path is provided in the command - then try to use it
                string snapshotPath = args[1];

                string directory = Path.GetDirectoryName(snapshotPath);
                if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                return snapshotPath;
            }

            // if a path is not provided then use default path
            return Path.Combine(DependencyManager.Find<MrpAppSettingsConfig>().SnapshotDir.ExpandEnvVars(), String.Format(DefaultSnapshotName, DateTime.Now));
        }
    }
}
