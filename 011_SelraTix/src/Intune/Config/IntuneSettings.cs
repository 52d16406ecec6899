using SelraTix.Commons.Config;

namespace SelraTix.Intune.Config
{
    /// <summary>
    /// Intune settings of mpt: mpt.config in the program's folder (shipped with its defaults),
    /// under the user's %AppData%\SelraTix\mpt.config.
    /// </summary>
    public class IntuneSettings : AppSettingsConfig
    {
        public IntuneSettings() : base(null, "mpt.config", "%AppData%\\SelraTix\\mpt.config")
        {
            Convert = new ConvertSettings(this);
        }

        public ConvertSettings Convert { get; }

        /// <summary>
        /// Settings of intunewin-convert.
        /// </summary>
        public class ConvertSettings
        {
            private readonly IntuneSettings _settings;

            public ConvertSettings(IntuneSettings settings)
            {
                _settings = settings;
            }

            /// <summary>
            /// Folder of Microsoft's Win32 Content Prep Tool (IntuneWinAppUtil.exe), with %VARIABLES%.
            /// </summary>
            public string MSPrepToolFolder
            {
                get { return _settings.Get<string>(); }
                set { _settings.Set(value); }
            }
        }
    }
}
