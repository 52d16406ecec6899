using BriroVex.Config;
using SelraTix.Commons;
using System;
using System.IO;

namespace BriroVex
{
    /// <summary>
    /// The files and folders BriroVex and mrp work with: licence files, exclusion files (as set in
    /// the settings) and the default names of snapshots and repackaged MSIs.
    /// </summary>
    public class MrpFilesAndDirectories
    {
        private const string LicenseFileName = "license.lic";

        /// <summary>
        /// The current user's licence file; its folder is created when missing.
        /// </summary>
        public string AppDataLicensePath
        {
            get
            {
                var dir = Path.Combine("%AppData%", "SelraTix", "BriroVex").ExpandEnvVars();
                Directory.CreateDirectory(dir);
                return Path.Combine(dir, LicenseFileName);
            }
        }

        /// <summary>
        /// The licence file for all users of this machine.
        /// </summary>
        public string BaseLicenseFilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "SelraTix", "BriroVex", LicenseFileName);

        public string FileExclusionsPath => Settings.FileSystemExclusions;

        public string RegistryExclusionsPath => Settings.RegistryExclusions;

        public string GenerateFirstSnapshotName()
        {
            return GenerateSnapshotName("FirstSnapshot");
        }

        public string GenerateSecondSnapshotName()
        {
            return GenerateSnapshotName("SecondSnapshot");
        }

        /// <summary>
        /// WorkingDir\name\name.msi; without a name the package is called "Package".
        /// </summary>
        public string GenerateRepackMsiPath(string name = "")
        {
            name = name.IsEmpty() ? "Package" : name;
            return Path.Combine(Settings.WorkingDir.ExpandEnvVars(), name, name + ".msi");
        }

        private static MrpAppSettingsConfig Settings => DependencyManager.Find<MrpAppSettingsConfig>();

        private static string GenerateSnapshotName(string prefix)
        {
            return Path.Combine(Settings.SnapshotDir.ExpandEnvVars(), string.Format("{0}_{1:ddMMyy_Hmmss}.mrps", prefix, DateTime.Now));
        }
    }
}
