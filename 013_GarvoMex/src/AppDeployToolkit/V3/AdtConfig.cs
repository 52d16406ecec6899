/*
 * Reads and edits the v3 toolkit XML configuration in memory and writes it back on Save. Each
 * option property passes its own name through CallerMemberName. Section maps that name to a
 * section element, and the Assets table renames the three asset options. Getters turn missing or
 * unparsable elements into null, false or 0. Setters change an element only when its text differs,
 * and create a missing element or section.
 */
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace GarvoMex.AppDeployToolkit.V3
{
    /// <summary>
    /// The v3 AppDeployToolkit\AppDeployToolkitConfig.xml. An option is the element of the same name
    /// in its section (Toolkit_Options, MSI_Options, UI_Options, Toast_Options); the assets are the
    /// file names in BannerIcon_Options (Assets_Logo is the .ico, Assets_Toast the .png logo).
    /// Booleans are written True/False; a missing element is added to its section.
    /// </summary>
    internal class AdtConfig : IAdtConfig
    {
        public const string RelativePath = "AppDeployToolkit/AppDeployToolkitConfig.xml";

        /// <summary>
        /// The keys are property names and the values are the element names used in
        /// BannerIcon_Options. Example: Assets_Toast is stored as
        /// BannerIcon_Options/LogoImage_Filename.
        /// </summary>
        private static readonly Dictionary<string, string> Assets = new()
        {
            [nameof(Assets_Logo)] = "Icon_Filename",
            [nameof(Assets_Toast)] = "LogoImage_Filename",
            [nameof(Assets_Banner)] = "Banner_Filename"
        };

        private readonly XDocument _document;

        public AdtConfig(string projectPath)
        {
            string path = Path.Combine(projectPath, RelativePath);
            // Whitespace is preserved on load, and Save turns formatting off, so untouched parts
            // of an existing file keep their layout. A missing file starts as an empty
            // AppDeployToolkit_Config root.
            _document = File.Exists(path)
                ? XDocument.Load(path, LoadOptions.PreserveWhitespace)
                : new XDocument(new XElement("AppDeployToolkit_Config"));
        }

        public string LatestVersion => AppDeployToolkitProject.ReadVersion(new AdtV3FilesAndFolders().DefaultToolkitDirectory, AdtVersion.V3)?.ToString();

        public string Assets_Logo { get => GetString(); set => SetValue(value); }
        public string Assets_Banner { get => GetString(); set => SetValue(value); }
        public string Assets_Toast { get => GetString(); set => SetValue(value); }
        public string Toast_AppName { get => GetString(); set => SetValue(value); }
        public bool Toast_Disable { get => GetBool(); set => SetValue(value); }
        public string Toolkit_CachePath { get => GetString(); set => SetValue(value); }
        public bool Toolkit_CompressLogs { get => GetBool(); set => SetValue(value); }
        public bool Toolkit_LogAppend { get => GetBool(); set => SetValue(value); }
        public bool Toolkit_LogDebugMessage { get => GetBool(); set => SetValue(value); }
        public int Toolkit_LogMaxHistory { get => GetInt(); set => SetValue(value); }
        public int Toolkit_LogMaxSize { get => GetInt(); set => SetValue(value); }
        public string Toolkit_LogPath { get => GetString(); set => SetValue(value); }
        public string Toolkit_LogPathNoAdminRights { get => GetString(); set => SetValue(value); }
        public string Toolkit_LogStyle { get => GetString(); set => SetValue(value); }
        public bool Toolkit_LogWriteToHost { get => GetBool(); set => SetValue(value); }
        public string Toolkit_RegPath { get => GetString(); set => SetValue(value); }
        public string Toolkit_RegPathNoAdminRights { get => GetString(); set => SetValue(value); }
        public bool Toolkit_RequireAdmin { get => GetBool(); set => SetValue(value); }
        public string Toolkit_TempPath { get => GetString(); set => SetValue(value); }
        public string Toolkit_TempPathNoAdminRights { get => GetString(); set => SetValue(value); }
        public bool Toolkit_UseRobocopy { get => GetBool(); set => SetValue(value); }
        public string MSI_InstallParams { get => GetString(); set => SetValue(value); }
        public string MSI_LoggingOptions { get => GetString(); set => SetValue(value); }
        public string MSI_LogPath { get => GetString(); set => SetValue(value); }
        public string MSI_LogPathNoAdminRights { get => GetString(); set => SetValue(value); }
        public int MSI_MutexWaitTime { get => GetInt(); set => SetValue(value); }
        public string MSI_SilentParams { get => GetString(); set => SetValue(value); }
        public string MSI_UninstallParams { get => GetString(); set => SetValue(value); }
        public bool ShowBalloonNotifications { get => GetBool(); set => SetValue(value); }
        public int InstallationDefer_ExitCode { get => GetInt(); set => SetValue(value); }
        public int InstallationPrompt_PersistInterval { get => GetInt(); set => SetValue(value); }
        public int InstallationPromptToSave_Timeout { get => GetInt(); set => SetValue(value); }
        public int InstallationRestartPrompt_PersistInterval { get => GetInt(); set => SetValue(value); }
        public int InstallationUI_ExitCode { get => GetInt(); set => SetValue(value); }
        public string InstallationUI_LanguageOverride { get => GetString(); set => SetValue(value); }
        public int InstallationUI_Timeout { get => GetInt(); set => SetValue(value); }
        public bool InstallationWelcomePrompt_DynamicRunningProcessEvaluation { get => GetBool(); set => SetValue(value); }
        public int InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval { get => GetInt(); set => SetValue(value); }

        /// <summary>
        /// These report only whether the element exists in the named section, not its value. The
        /// option is looked up through the Assets renaming as well.
        /// </summary>
        public bool IsToolkit_OptionsEnabled(string option) => Find(option, "Toolkit_Options") != null;
        public bool IsToolkit_MSIOptionsEnabled(string option) => Find(option, "MSI_Options") != null;
        public bool IsToolkit_UIOptionsEnabled(string option) => Find(option, "UI_Options") != null;
        public bool IsToolkit_Toast_OptionsEnabled(string option) => Find(option, "Toast_Options") != null;

        public void Save(string targetDirPath, bool saveAsTemplate)
        {
            string path = Path.Combine(targetDirPath, RelativePath);
            // The AppDeployToolkit folder is created first, so saving into a fresh target
            // directory works.
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            _document.Save(path, SaveOptions.DisableFormatting);
        }

        private string GetString([CallerMemberName] string option = null) => Find(option, Section(option))?.Value;

        /// <summary>
        /// bool.TryParse ignores case, so "True" and "true" both read as true. Anything else,
        /// including a missing element, reads as false.
        /// </summary>
        private bool GetBool([CallerMemberName] string option = null) => bool.TryParse(GetString(option)?.Trim(), out bool value) && value;

        /// <summary>
        /// A missing or non-numeric element reads as 0.
        /// </summary>
        private int GetInt([CallerMemberName] string option = null) => int.TryParse(GetString(option)?.Trim(), out int value) ? value : 0;

        private void SetValue(object value, [CallerMemberName] string option = null)
        {
            // Null becomes an empty element, and booleans use the True/False spelling of the file.
            string text = value switch { null => string.Empty, bool boolValue => boolValue ? "True" : "False", _ => value.ToString() };
            XElement element = Find(option, Section(option));
            if (element != null)
            {
                // An equal value is not reassigned, so the element is left exactly as loaded.
                if (element.Value != text)
                    element.Value = text;
                return;
            }

            // The root always exists here, because the constructor loads it or creates it.
            XElement section = _document.Root!.Element(Section(option));
            if (section == null)
                _document.Root.Add(section = new XElement(Section(option)));
            // A new element is appended at the end of its section, under the renamed element name
            // for assets.
            section.Add(new XElement(Assets.GetValueOrDefault(option, option), text));
        }

        private XElement Find(string option, string section) =>
            _document.Root?.Element(section)?.Element(Assets.GetValueOrDefault(option, option));

        /// <summary>
        /// The prefix picks the section. Names with no known prefix go to UI_Options, for example
        /// ShowBalloonNotifications and InstallationUI_Timeout.
        /// </summary>
        private static string Section(string option) => option switch
        {
            _ when option.StartsWith("Assets_") => "BannerIcon_Options",
            _ when option.StartsWith("Toolkit_") => "Toolkit_Options",
            _ when option.StartsWith("MSI_") => "MSI_Options",
            _ when option.StartsWith("Toast_") => "Toast_Options",
            _ => "UI_Options"
        };
    }
}
