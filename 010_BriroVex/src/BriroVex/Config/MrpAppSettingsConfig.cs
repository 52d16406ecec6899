/*
 * Typed user settings for the application, read and written through the base AppSettingsConfig's
 * Get and Set calls. The constructor hands the base the MrpConfig resource, a file name, a path
 * under %AppData%, and the types CompressionLevel, CabBuildMethod and WindowState. It then runs a
 * one-time template-path adjustment and saves. TelemetryServiceUrl and DisableUpdates have no
 * setters here. DisableUpdates is written through SetDisableUpdates, which can target the user's
 * settings or the application's.
 */
using SelraTix.Commons;
using SelraTix.Commons.Config;
using SelraTix.Database;
using System;
using System.IO;
using System.Windows;

namespace BriroVex.Config
{
    /// <summary>
    /// BriroVex user settings
    /// </summary>
    public class MrpAppSettingsConfig : AppSettingsConfig
    {
        public MrpAppSettingsConfig() : base(
            Properties.Resources.MrpConfig,
            "mrp.config",
            "%AppData%\\SelraTix\\mrp.config",
            typeof(CompressionLevel),
            typeof(CabBuildMethod),
            typeof(WindowState))
        {
            // The flag is null or false until this block has run, so the adjustment happens once
            // per settings store. Setting the flag and saving afterwards stops it from repeating
            // on later starts.
            if (TemplatePathBCTFixed != true)
            {
                // If the user template path expands to the shared application folder, it is
                // pointed at a per-user folder instead. The comparison ignores case.
                if (AppTemplatePath.Equals(UserTemplatePath.ExpandEnvVars(), StringComparison.OrdinalIgnoreCase))
                {
                    // The new value is stored unexpanded, e.g. %AppData%\SelraTix\Templates, so
                    // the variable is expanded only when the path is read.
                    UserTemplatePath = Path.Combine(
                        "%AppData%",
                        "SelraTix",
                        "Templates");
                }
                // The flag is set whether or not the path was changed, so a user path that differs
                // from the shared folder is left alone for good.
                this.TemplatePathBCTFixed = true;
                this.Save();
            }
        }

        public string AppTemplatePath
        {
            get
            {
                // Built from CommonApplicationData, typically C:\ProgramData on Windows, giving a
                // folder shared by every user. It is never stored in the settings.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "SelraTix", "Templates");
            }
        }
        public string UserTemplatePath
        {
            // The key is "TemplatePath", not the property's own name.
            get { return Get<string>("TemplatePath"); }
            set { Set("TemplatePath", value); }
        }

        public string WorkingDir
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string SnapshotDir
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        /// <summary>
        /// The telemetry server (its api/IsTelemetryEnabled).
        /// </summary>
        public string TelemetryServiceUrl
        {
            get { return Get<string>(); }
        }

        public string FileSystemExclusions
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string RegistryExclusions
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string? DefaultCabName
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public CompressionLevel DefaultCompressionLevel
        {
            get { return Get<CompressionLevel>(); }
            set { Set(value); }
        }

        public CabBuildMethod DefaultBuildMethod
        {
            get { return Get<CabBuildMethod>(); }
            set { Set(value); }
        }

        public int DefaultInnerCabSize
        {
            get { return Get<int>(); }
            set { Set(value); }
        }

        public int DefaultOuterCabSize
        {
            get { return Get<int>(); }
            set { Set(value); }
        }

        public double? WindowTop
        {
            get { return Get<double?>(); }
            set { Set(value); }
        }

        public double? WindowLeft
        {
            get { return Get<double?>(); }
            set { Set(value); }
        }

        public double? WindowHeight
        {
            get { return Get<double?>(); }
            set { Set(value); }
        }

        public double? WindowWidth
        {
            get { return Get<double?>(); }
            set { Set(value); }
        }

        public WindowState? WindowState
        {
            get { return Get<WindowState?>(); }
            set { Set(value); }
        }

        public bool? TemplatePathBCTFixed
        {
            get { return Get<bool?>(); }
            set { Set(value); }
        }

        /// <summary>
        /// True turns the update notification off.
        /// </summary>
        public bool? DisableUpdates
        {
            // Read-only here; writes go through SetDisableUpdates so the caller must choose the
            // target scope.
            get { return Get<bool?>(); }
        }

        /// <summary>
        /// Stores DisableUpdates in the user's settings, or in the application's for every user.
        /// </summary>
        public void SetDisableUpdates(bool value, bool allUsers)
        {
            Set(nameof(DisableUpdates), value, allUsers);
            // Saves straight after the Set call, passing the same allUsers flag so the value is
            // written to the store it was set in.
            Save(allUsers, false, null);
        }
    }
}
