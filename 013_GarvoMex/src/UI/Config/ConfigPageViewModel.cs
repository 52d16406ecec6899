/*
 * Backs the toolkit-options settings page. DoRead copies each option from the project's config
 * into observable properties, the page edits them, DoWrite copies them back, and DoReset clears
 * the page. Options shared by both toolkit versions go through project.Config directly.
 * Version-only options are reached by testing the config against the V3 or V4 IAdtConfig
 * interface, and the read path clears the other version's fields. For V4 projects the language
 * list is built from folder names on disk, and an empty language choice round-trips as null. Each
 * option also has an Enabled flag read from the config, file and colour pickers use the injected
 * dialog manager, and script read and write actions skip the page.
 */
using System.Collections.Immutable;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.WinUI.Commons.Dialogs;
using GarvoMex.AppDeployToolkit;
using Microsoft.UI.Xaml.Controls;
using SelraTix.Commons;
using Windows.Storage;

namespace GarvoMex.UI.Config
{
    internal partial class ConfigPageViewModel(IDialogManager dialogManager) : AbstractAppDeployToolkitViewModel
    {
        // -- V3 -- //
        private static readonly List<KeyValuePair<string, string>> V3LanguagesValues =
        [
            new(string.Empty, "None"),
            new("AR", "Arabic"),
            new("ZH-Hans", "Chinese (Simplified)"),
            new("ZH-Hant", "Chinese (Traditional)"),
            new("CZ", "Czech"),
            new("DA", "Danish"),
            new("NL", "Dutch"),
            new("EN", "English"),
            new("FI", "Finnish"),
            new("FR", "French"),
            new("DE", "German"),
            new("HE", "Hebrew"),
            new("HU", "Hungarian"),
            new("IT", "Italian"),
            new("JA", "Japanese"),
            new("KO", "Korean"),
            new("NB", "Norwegian (Bokmål)"),
            new("PL", "Polish"),
            new("PT-BR", "Portuguese (Brazil)"),
            new("PT", "Portuguese (Portugal)"),
            new("RU", "Russian"),
            new("SK", "Slovak"),
            new("ES", "Spanish"),
            new("SV", "Swedish")
        ];

        // -- V4 -- //
        private static readonly Dictionary<string, string> V4LanguageDisplayNames = new(StringComparer.OrdinalIgnoreCase)
        {
            { string.Empty, "None" },
            { "AR", "Arabic" },
            { "BG", "Bulgarian" },
            { "zh-CN", "Chinese (Simplified)" },
            { "ZH-Hans", "Chinese (Simplified)" },
            { "zh-HK", "Chinese (Traditional)" },
            { "ZH-Hant", "Chinese (Traditional)" },
            { "CS", "Czech" },
            { "CZ", "Czech" },
            { "DA", "Danish" },
            { "NL", "Dutch" },
            { "EN", "English" },
            { "FI", "Finnish" },
            { "FR", "French" },
            { "DE", "German" },
            { "EL", "Greek" },
            { "HE", "Hebrew" },
            { "HU", "Hungarian" },
            { "IT", "Italian" },
            { "JA", "Japanese" },
            { "KO", "Korean" },
            { "LV", "Latvian" },
            { "NB", "Norwegian (Bokmål)" },
            { "PL", "Polish" },
            { "PT-BR", "Portuguese (Brazil)" },
            { "PT", "Portuguese (Portugal)" },
            { "RU", "Russian" },
            { "SK", "Slovak" },
            { "ES", "Spanish" },
            { "SV", "Swedish" },
            { "tr", "Turkish" }
        };

        /// <summary>
        /// Fixed choices for the dialog-style and log-style pickers. Each list is built once by
        /// ImmutableList.Create, and the DialogStyles and LogStyles properties further down return
        /// the same instance every time, so no caller can alter the choices.
        /// </summary>
        private static readonly ImmutableList<string> DialogStylesValues = ImmutableList.Create(["Fluent", "Classic"]);
        private static readonly ImmutableList<string> LogStylesValues = ImmutableList.Create(["CMTrace", "Legacy"]);

        /// <summary>
        /// Captured from the primary constructor parameter and used only by the file-picking and
        /// colour-picking commands at the end of the class.
        /// </summary>
        private readonly IDialogManager _dialogManager = dialogManager;

        /// <summary>
        /// Each [ObservableProperty] partial property gets its body from the CommunityToolkit.Mvvm
        /// source generator, which raises PropertyChanged only when the assigned value differs from
        /// the current one; that rule matters for Is_UI_FluentAccentColorEmpty further down. This
        /// one holds the full path from SelectBanner or the config's Assets_Banner.
        /// </summary>
        [ObservableProperty]
        public partial string Branding_PathToBanner { get; set; }

        [ObservableProperty]
        public partial string Branding_BannerHeader { get; set; }

        /// <summary>
        /// The banner header and description are not config values: DoRead fills them with
        /// version-specific text, such as "Banner" for V3 and "Banner (Classic)" for V4, and
        /// DoWrite never saves them.
        /// </summary>
        [ObservableProperty]
        public partial string Branding_BannerDescription { get; set; }

        [ObservableProperty]
        public partial string Branding_PathToLogo { get; set; }

        [ObservableProperty]
        public partial string Branding_PathToLogoDark { get; set; }

        [ObservableProperty]
        public partial string Branding_PathToToastLogo { get; set; }

        /// <summary>
        /// The Toolkit_ values map one-to-one onto project.Config properties of the same name in
        /// both DoRead and DoWrite, for either toolkit version.
        /// </summary>
        [ObservableProperty]
        public partial bool Toolkit_RequireAdmin { get; set; }

        [ObservableProperty]
        public partial string Toolkit_TempPath { get; set; }

        [ObservableProperty]
        public partial string Toolkit_RegPath { get; set; }

        [ObservableProperty]
        public partial string Toolkit_TempPathNoAdminRights { get; set; }

        [ObservableProperty]
        public partial string Toolkit_RegPathNoAdminRights { get; set; }

        [ObservableProperty]
        public partial string Toolkit_CachePath { get; set; }

        [ObservableProperty]
        public partial bool Toolkit_UseRobocopy { get; set; }

        [ObservableProperty]
        public partial string Toolkit_LogPath { get; set; }

        [ObservableProperty]
        public partial string Toolkit_LogPathNoAdminRights { get; set; }

        [ObservableProperty]
        public partial bool Toolkit_CompressLogs { get; set; }

        [ObservableProperty]
        public partial string Toolkit_CompanyName { get; set; }

        [ObservableProperty]
        public partial string Toolkit_LogStyle { get; set; }

        [ObservableProperty]
        public partial bool Toolkit_LogDebugMessage { get; set; }

        /// <summary>
        /// Log size and history count are plain ints copied to and from the config; no range is
        /// checked here, and DoReset sets both to 0.
        /// </summary>
        [ObservableProperty]
        public partial int Toolkit_LogMaxSize { get; set; }

        [ObservableProperty]
        public partial bool Toolkit_LogWriteToHost { get; set; }

        [ObservableProperty]
        public partial bool Toolkit_LogAppend { get; set; }

        [ObservableProperty]
        public partial int Toolkit_LogMaxHistory { get; set; }

        /// <summary>
        /// The Msi_ properties pair with the config's MSI_ properties. Because the prefix casing
        /// differs, the MSI enabled checks in DoRead pass literal strings rather than nameof.
        /// </summary>
        [ObservableProperty]
        public partial string Msi_LoggingOptions { get; set; }

        [ObservableProperty]
        public partial string Msi_LogPath { get; set; }

        [ObservableProperty]
        public partial string Msi_LogPathNoAdminRights { get; set; }

        [ObservableProperty]
        public partial string Msi_InstallParams { get; set; }

        [ObservableProperty]
        public partial string Msi_SilentParams { get; set; }

        [ObservableProperty]
        public partial string Msi_UninstallParams { get; set; }

        /// <summary>
        /// Copied straight through in both directions; no unit or range is enforced here.
        /// </summary>
        [ObservableProperty]
        public partial int Msi_MutexWaitTime { get; set; }

        /// <summary>
        /// Holds a language code, not a label. For V4 it is never null after DoRead, because a
        /// missing override becomes the empty string that matches the "None" entry in Languages.
        /// </summary>
        [ObservableProperty]
        public partial string InstallationUI_LanguageOverride { get; set; }

        [ObservableProperty]
        public partial bool ShowBalloonNotifications { get; set; }

        /// <summary>
        /// Description text chosen by DoRead per toolkit version. It is neither read from nor
        /// written to the config.
        /// </summary>
        [ObservableProperty]
        public partial string InstallationUI_TimeoutDescription { get; set; }

        /// <summary>
        /// Timeout and exit codes are ints copied unchanged between page and config; DoReset sets
        /// them to 0.
        /// </summary>
        [ObservableProperty]
        public partial int InstallationUI_Timeout { get; set; }

        [ObservableProperty]
        public partial int InstallationUI_ExitCode { get; set; }

        [ObservableProperty]
        public partial int InstallationDefer_ExitCode { get; set; }

        [ObservableProperty]
        public partial int InstallationPrompt_PersistInterval { get; set; }

        [ObservableProperty]
        public partial int InstallationRestartPrompt_PersistInterval { get; set; }

        [ObservableProperty]
        public partial int InstallationPromptToSave_Timeout { get; set; }

        /// <summary>
        /// The welcome-prompt evaluation switch and its interval are separate values, each with its
        /// own Enabled flag.
        /// </summary>
        [ObservableProperty]
        public partial bool InstallationWelcomePrompt_DynamicRunningProcessEvaluation { get; set; }

        [ObservableProperty]
        public partial int InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval { get; set; }

        /// <summary>
        /// The Toast_ values exist only on the V3 config; DoRead forces them to false and null for
        /// a V4 project.
        /// </summary>
        [ObservableProperty]
        public partial bool Toast_Disable { get; set; }

        [ObservableProperty]
        public partial string Toast_AppName { get; set; }

        /// <summary>
        /// From here on, the Enabled flags mirror, per option, what the config's
        /// IsToolkit_*OptionsEnabled queries report. DoRead sets them, DoReset turns them off, and
        /// DoWrite never writes them back.
        /// </summary>
        [ObservableProperty]
        public partial bool Branding_PathToLogoDarkEnabled { get; set; }

        [ObservableProperty]
        public partial bool Toolkit_RequireAdminEnabled { get; set; }

        [ObservableProperty]
        public partial bool Toolkit_TempPathEnabled { get; set; }

        [ObservableProperty]
        public partial bool Toolkit_RegPathEnabled { get; set; }

        [ObservableProperty]
        public partial bool Toolkit_LogPathEnabled { get; set; }

        [ObservableProperty]
        public partial bool Toolkit_TempPathNoAdminRightsEnabled { get; set; }

        [ObservableProperty]
        public partial bool Toolkit_RegPathNoAdminRightsEnabled { get; set; }

        [ObservableProperty]
        public partial bool Toolkit_CachePathEnabled { get; set; }

        [ObservableProperty]
        public partial bool Toolkit_UseRobocopyEnabled { get; set; }

        [ObservableProperty]
        public partial bool Toolkit_LogPathNoAdminRightsEnabled { get; set; }

        [ObservableProperty]
        public partial bool Toolkit_CompressLogsEnabled { get; set; }

        [ObservableProperty]
        public partial bool Toolkit_CompanyNameEnabled { get; set; }

        [ObservableProperty]
        public partial bool Toolkit_LogStyleEnabled { get; set; }

        [ObservableProperty]
        public partial bool Toolkit_LogDebugMessageEnabled { get; set; }

        [ObservableProperty]
        public partial bool Toolkit_LogMaxSizeEnabled { get; set; }

        [ObservableProperty]
        public partial bool Toolkit_LogWriteToHostEnabled { get; set; }

        [ObservableProperty]
        public partial bool Toolkit_LogAppendEnabled { get; set; }

        [ObservableProperty]
        public partial bool Toolkit_LogMaxHistoryEnabled { get; set; }

        /// <summary>
        /// OOBE and session detection are V4-only; DoRead copies them from the V4 config and forces
        /// them off for V3.
        /// </summary>
        [ObservableProperty]
        public partial bool Toolkit_OobeDetection { get; set; }

        [ObservableProperty]
        public partial bool Toolkit_SessionDetection { get; set; }

        [ObservableProperty]
        public partial bool Toolkit_OobeDetectionEnabled { get; set; }

        [ObservableProperty]
        public partial bool Toolkit_SessionDetectionEnabled { get; set; }

        [ObservableProperty]
        public partial bool Msi_LoggingOptionsEnabled { get; set; }

        [ObservableProperty]
        public partial bool Msi_LogPathEnabled { get; set; }

        [ObservableProperty]
        public partial bool Msi_LogPathNoAdminRightsEnabled { get; set; }

        [ObservableProperty]
        public partial bool Msi_InstallParamsEnabled { get; set; }

        [ObservableProperty]
        public partial bool Msi_SilentParamsEnabled { get; set; }

        [ObservableProperty]
        public partial bool Msi_UninstallParamsEnabled { get; set; }

        [ObservableProperty]
        public partial bool Msi_MutexWaitTimeEnabled { get; set; }

        [ObservableProperty]
        public partial bool InstallationUI_LanguageOverrideEnabled { get; set; }

        [ObservableProperty]
        public partial bool ShowBalloonNotificationsEnabled { get; set; }

        [ObservableProperty]
        public partial bool InstallationUI_TimeoutEnabled { get; set; }

        [ObservableProperty]
        public partial bool InstallationUI_ExitCodeEnabled { get; set; }

        [ObservableProperty]
        public partial bool InstallationDefer_ExitCodeEnabled { get; set; }

        [ObservableProperty]
        public partial bool InstallationPrompt_PersistIntervalEnabled { get; set; }

        [ObservableProperty]
        public partial bool InstallationRestartPrompt_PersistIntervalEnabled { get; set; }

        [ObservableProperty]
        public partial bool InstallationPromptToSave_TimeoutEnabled { get; set; }

        [ObservableProperty]
        public partial bool InstallationWelcomePrompt_DynamicRunningProcessEvaluationEnabled { get; set; }

        [ObservableProperty]
        public partial bool InstallationWelcomePrompt_DynamicRunningProcessEvaluationIntervalEnabled { get; set; }

        [ObservableProperty]
        public partial bool Toast_DisableEnabled { get; set; }

        [ObservableProperty]
        public partial bool Toast_AppNameEnabled { get; set; }

        /// <summary>
        /// The Ui_ properties are V4-only and pair with the config's UI_ members. The casing
        /// differs, so their enabled checks in DoRead pass literal names.
        /// </summary>
        [ObservableProperty]
        public partial string Ui_BalloonTitle { get; set; }

        [ObservableProperty]
        public partial bool Ui_BalloonTitleEnabled { get; set; }

        [ObservableProperty]
        public partial string Ui_DialogStyle { get; set; }

        [ObservableProperty]
        public partial bool Ui_DialogStyleEnabled { get; set; }

        /// <summary>
        /// Hex colour string. Null or empty means no accent colour is set; PickAccentColor and
        /// ResetFluentAccentColor are the commands that change it here.
        /// </summary>
        [ObservableProperty]
        public partial string Ui_FluentAccentColor { get; set; }

        [ObservableProperty]
        public partial bool Ui_FluentAccentColorEnabled { get; set; }

        /// <summary>
        /// Derived flag that is true when the accent colour is null or empty. The change hook below
        /// keeps it in step, and DoRead also sets it explicitly.
        /// </summary>
        [ObservableProperty]
        public partial bool Is_UI_FluentAccentColorEmpty { get; set; }

        /// <summary>
        /// Generated change hook. It runs only when Ui_FluentAccentColor really changes, so
        /// assigning the value it already holds does not refresh the empty flag.
        /// </summary>
        partial void OnUi_FluentAccentColorChanged(string value)
        {
            Is_UI_FluentAccentColorEmpty = string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Code-to-label pairs offered as language choices: keys are language codes and values are
        /// display names. For V3 this is the shared static V3LanguagesValues list itself, so it
        /// must not be changed in place.
        /// </summary>
        [ObservableProperty]
        public partial List<KeyValuePair<string, string>> Languages { get; set; }

        // --- COLLECTIONS --- //
        public ImmutableList<string> LogStyles => LogStylesValues;

        public ImmutableList<string> DialogStyles => DialogStylesValues;

        // --- END COLLECTIONS --- //

        public override void Process(ProjectActionProcessorArgs args)
        {
            // This page is skipped for script read and write actions.
            if (args.Action is ProjectAction.ReadScript or ProjectAction.WriteScript)
            {
                // Returning before base.Process means the base class sees nothing of these two
                // actions.
                return;
            }

            // Every other ProjectAction value is handled by the base implementation.
            base.Process(args);
        }

        protected override void DoRead(AppDeployToolkitProject project, ProjectAction projectAction)
        {
            // Shared options come first. project.Config exposes them for both versions, so no
            // interface test is needed. Assets_Banner and Assets_Logo feed the Branding_ path
            // properties.
            Branding_PathToBanner = project.Config.Assets_Banner;
            Branding_PathToLogo = project.Config.Assets_Logo;
            Toolkit_RequireAdmin = project.Config.Toolkit_RequireAdmin;
            Toolkit_TempPath = project.Config.Toolkit_TempPath;
            Toolkit_RegPath = project.Config.Toolkit_RegPath;
            Toolkit_LogPath = project.Config.Toolkit_LogPath;
            Toolkit_RegPathNoAdminRights = project.Config.Toolkit_RegPathNoAdminRights;
            Toolkit_TempPathNoAdminRights = project.Config.Toolkit_TempPathNoAdminRights;
            Toolkit_LogPathNoAdminRights = project.Config.Toolkit_LogPathNoAdminRights;
            Toolkit_CompressLogs = project.Config.Toolkit_CompressLogs;
            Toolkit_LogStyle = project.Config.Toolkit_LogStyle;
            Toolkit_LogDebugMessage = project.Config.Toolkit_LogDebugMessage;
            Toolkit_LogMaxSize = project.Config.Toolkit_LogMaxSize;
            Toolkit_LogWriteToHost = project.Config.Toolkit_LogWriteToHost;
            Toolkit_LogAppend = project.Config.Toolkit_LogAppend;
            Toolkit_LogMaxHistory = project.Config.Toolkit_LogMaxHistory;
            Toolkit_UseRobocopy = project.Config.Toolkit_UseRobocopy;
            Toolkit_CachePath = project.Config.Toolkit_CachePath;

            // MSI options are read unchanged; the null-for-empty handling of the log paths exists
            // only in DoWrite.
            Msi_LoggingOptions = project.Config.MSI_LoggingOptions;
            Msi_LogPath = project.Config.MSI_LogPath;
            Msi_LogPathNoAdminRights = project.Config.MSI_LogPathNoAdminRights;
            Msi_InstallParams = project.Config.MSI_InstallParams;
            Msi_SilentParams = project.Config.MSI_SilentParams;
            Msi_UninstallParams = project.Config.MSI_UninstallParams;
            Msi_MutexWaitTime = project.Config.MSI_MutexWaitTime;

            // IsV4Project, from the base class, decides how Languages is built, while the later
            // version blocks test the config's interface instead.
            if (IsV4Project)
            {
                // Every top-level folder under either strings folder is offered as a language code. V4 equivalent of V3's fixed language list.
                string sourceRoot = Path.Join(project.Path, "strings");
                // For a project folder P, codes come from the subfolders of P\strings and
                // P\PSAppDeployToolkit\strings.
                string deployedRoot = Path.Join(project.Path, "PSAppDeployToolkit", "strings");

                // Seeded with the empty code, shown as "None", and "EN", so both choices appear
                // even when neither strings folder exists.
                IEnumerable<string> codes = [string.Empty, "EN"];

                // A missing folder is skipped rather than enumerated, because enumerating a
                // nonexistent directory throws DirectoryNotFoundException.
                if (Directory.Exists(sourceRoot))
                {
                    // Path.GetFileName on each enumerated directory path yields only the folder
                    // name, so a subfolder "fr" becomes the code "fr". The Select projection is
                    // deferred until Languages is materialised below.
                    IEnumerable<string> source = Directory.EnumerateDirectories(sourceRoot).Select(Path.GetFileName);
                    codes = codes.Concat(source);
                }

                if (Directory.Exists(deployedRoot))
                {
                    IEnumerable<string> deployed = Directory.EnumerateDirectories(deployedRoot).Select(Path.GetFileName);
                    // A folder present under both roots yields the same code twice; Distinct below
                    // keeps one copy, the first, whatever the case of its letters.
                    codes = codes.Concat(deployed);
                }

                // A code missing from V4LanguageDisplayNames, which is looked up
                // case-insensitively, uses the code itself as its label, so "xx" shows as "xx".
                // Sorting puts "None" first and then orders by label. For example, the codes "",
                // "EN", "de" and "fr" give None, English, French, German.
                Languages = [.. codes
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .Select(code => new KeyValuePair<string, string>(code, V4LanguageDisplayNames.TryGetValue(code, out string? name) ? name : code))
                    .OrderBy(kvp => kvp.Value == "None" ? 0 : 1)
                    .ThenBy(kvp => kvp.Value)];

                // A null override becomes the empty string so that it matches the "None" entry,
                // whose key is empty. DoWrite turns an empty V4 override back into null.
                InstallationUI_LanguageOverride = project.Config.InstallationUI_LanguageOverride ?? string.Empty;
            }
            else
            {
                // V3 always offers the fixed list whatever folders exist on disk, and the override
                // is taken as stored, null included.
                Languages = V3LanguagesValues;
                InstallationUI_LanguageOverride = project.Config.InstallationUI_LanguageOverride;
            }

            ShowBalloonNotifications = project.Config.ShowBalloonNotifications;
            InstallationUI_Timeout = project.Config.InstallationUI_Timeout;
            InstallationUI_ExitCode = project.Config.InstallationUI_ExitCode;
            InstallationDefer_ExitCode = project.Config.InstallationDefer_ExitCode;
            InstallationPrompt_PersistInterval = project.Config.InstallationPrompt_PersistInterval;
            InstallationRestartPrompt_PersistInterval = project.Config.InstallationRestartPrompt_PersistInterval;
            InstallationPromptToSave_Timeout = project.Config.InstallationPromptToSave_Timeout;
            InstallationWelcomePrompt_DynamicRunningProcessEvaluation = project.Config.InstallationWelcomePrompt_DynamicRunningProcessEvaluation;
            InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval = project.Config.InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval;

            // Each Enabled flag asks the config whether that option is enabled, passing the
            // option's config name. nameof is used where the view-model property is named exactly
            // like the config option, so renaming such a property changes the key that is sent.
            // The dark logo uses a literal because its config name is Assets_LogoDark.
            Branding_PathToLogoDarkEnabled = project.Config.IsToolkit_OptionsEnabled("Assets_LogoDark");
            Toolkit_RequireAdminEnabled = project.Config.IsToolkit_OptionsEnabled(nameof(Toolkit_RequireAdmin));
            Toolkit_TempPathEnabled = project.Config.IsToolkit_OptionsEnabled(nameof(Toolkit_TempPath));
            Toolkit_RegPathEnabled = project.Config.IsToolkit_OptionsEnabled(nameof(Toolkit_RegPath));
            Toolkit_LogPathEnabled = project.Config.IsToolkit_OptionsEnabled(nameof(Toolkit_LogPath));
            Toolkit_TempPathNoAdminRightsEnabled = project.Config.IsToolkit_OptionsEnabled(nameof(Toolkit_TempPathNoAdminRights));
            Toolkit_RegPathNoAdminRightsEnabled = project.Config.IsToolkit_OptionsEnabled(nameof(Toolkit_RegPathNoAdminRights));
            Toolkit_LogPathNoAdminRightsEnabled = project.Config.IsToolkit_OptionsEnabled(nameof(Toolkit_LogPathNoAdminRights));
            Toolkit_CompressLogsEnabled = project.Config.IsToolkit_OptionsEnabled(nameof(Toolkit_CompressLogs));
            Toolkit_LogStyleEnabled = project.Config.IsToolkit_OptionsEnabled(nameof(Toolkit_LogStyle));
            Toolkit_LogDebugMessageEnabled = project.Config.IsToolkit_OptionsEnabled(nameof(Toolkit_LogDebugMessage));
            Toolkit_LogMaxSizeEnabled = project.Config.IsToolkit_OptionsEnabled(nameof(Toolkit_LogMaxSize));
            Toolkit_LogWriteToHostEnabled = project.Config.IsToolkit_OptionsEnabled(nameof(Toolkit_LogWriteToHost));
            Toolkit_LogAppendEnabled = project.Config.IsToolkit_OptionsEnabled(nameof(Toolkit_LogAppend));
            Toolkit_LogMaxHistoryEnabled = project.Config.IsToolkit_OptionsEnabled(nameof(Toolkit_LogMaxHistory));
            Toolkit_UseRobocopyEnabled = project.Config.IsToolkit_OptionsEnabled(nameof(Toolkit_UseRobocopy));
            Toolkit_CachePathEnabled = project.Config.IsToolkit_OptionsEnabled(nameof(Toolkit_CachePath));

            // Literal keys are needed because the config spells the prefix MSI_ while these
            // properties use Msi_.
            Msi_LoggingOptionsEnabled = project.Config.IsToolkit_MSIOptionsEnabled("MSI_LoggingOptions");
            Msi_LogPathEnabled = project.Config.IsToolkit_MSIOptionsEnabled("MSI_LogPath");
            Msi_LogPathNoAdminRightsEnabled = project.Config.IsToolkit_MSIOptionsEnabled("MSI_LogPathNoAdminRights");
            Msi_InstallParamsEnabled = project.Config.IsToolkit_MSIOptionsEnabled("MSI_InstallParams");
            Msi_SilentParamsEnabled = project.Config.IsToolkit_MSIOptionsEnabled("MSI_SilentParams");
            Msi_UninstallParamsEnabled = project.Config.IsToolkit_MSIOptionsEnabled("MSI_UninstallParams");
            Msi_MutexWaitTimeEnabled = project.Config.IsToolkit_MSIOptionsEnabled("MSI_MutexWaitTime");

            // UI options go through IsToolkit_UIOptionsEnabled, keyed by the property names, which
            // match the config names.
            InstallationUI_LanguageOverrideEnabled = project.Config.IsToolkit_UIOptionsEnabled(nameof(InstallationUI_LanguageOverride));
            ShowBalloonNotificationsEnabled = project.Config.IsToolkit_UIOptionsEnabled(nameof(ShowBalloonNotifications));
            InstallationUI_TimeoutEnabled = project.Config.IsToolkit_UIOptionsEnabled(nameof(InstallationUI_Timeout));
            InstallationUI_ExitCodeEnabled = project.Config.IsToolkit_UIOptionsEnabled(nameof(InstallationUI_ExitCode));
            InstallationDefer_ExitCodeEnabled = project.Config.IsToolkit_UIOptionsEnabled(nameof(InstallationDefer_ExitCode));
            InstallationPrompt_PersistIntervalEnabled = project.Config.IsToolkit_UIOptionsEnabled(nameof(InstallationPrompt_PersistInterval));
            InstallationRestartPrompt_PersistIntervalEnabled = project.Config.IsToolkit_UIOptionsEnabled(nameof(InstallationRestartPrompt_PersistInterval));
            InstallationPromptToSave_TimeoutEnabled = project.Config.IsToolkit_UIOptionsEnabled(nameof(InstallationPromptToSave_Timeout));
            InstallationWelcomePrompt_DynamicRunningProcessEvaluationEnabled = project.Config.IsToolkit_UIOptionsEnabled(nameof(InstallationWelcomePrompt_DynamicRunningProcessEvaluation));
            InstallationWelcomePrompt_DynamicRunningProcessEvaluationIntervalEnabled = project.Config.IsToolkit_UIOptionsEnabled(nameof(InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval));

            // Version-specific part. Each block fills its own version's fields and clears the
            // other version's values and flags, so nothing lingers from a previously loaded
            // project of the other version. A config that matches neither interface leaves all
            // these fields as they were.
            if (project.Config is AppDeployToolkit.V3.IAdtConfig configV3)
            {
                // --- DO WORK FOR V3 --- //
                Branding_BannerDescription = "Image that is displayed in PSADT windows. Recommended size: 900 x 125.";
                Branding_BannerHeader = "Banner";
                // Toast logo and toast settings exist only on the V3 config.
                Branding_PathToToastLogo = configV3.Assets_Toast;

                Toast_Disable = configV3.Toast_Disable;
                Toast_AppName = configV3.Toast_AppName;
                InstallationUI_TimeoutDescription = "Time in seconds to automatically timeout installation dialogs. Default is 1 hour and 55 minutes so that dialogs timeout before SCCM times out.";

                // The toast flags use the config's dedicated toast query, keyed by the property
                // names.
                Toast_DisableEnabled = project.Config.IsToolkit_Toast_OptionsEnabled(nameof(Toast_Disable));
                Toast_AppNameEnabled = project.Config.IsToolkit_Toast_OptionsEnabled(nameof(Toast_AppName));

                // -- DO WORK FOR V4 --- //
                Branding_PathToLogoDark = null;
                // For a V3 project every V4-only value is blanked here, together with the dark
                // logo above; DoWrite writes these only to a V4 config.
                Toolkit_OobeDetection = false;
                Toolkit_CompanyName = null;
                Toolkit_SessionDetection = false;
                Ui_BalloonTitle = null;
                Ui_DialogStyle = null;
                // Setting null fires the accent-colour hook only if the colour was non-null
                // before; otherwise Is_UI_FluentAccentColorEmpty keeps its previous value.
                Ui_FluentAccentColor = null;

                // All V4-only Enabled flags are forced off for a V3 project.
                Toolkit_OobeDetectionEnabled = false;
                Toolkit_SessionDetectionEnabled = false;
                Toolkit_CompanyNameEnabled = false;
                Ui_BalloonTitleEnabled = false;
                Ui_DialogStyleEnabled = false;
                Ui_FluentAccentColorEnabled = false;
            }

            if (project.Config is AppDeployToolkit.V4.IAdtConfig configV4)
            {
                // --- DO WORK FOR V4 --- //
                Branding_PathToLogoDark = configV4.Assets_LogoDark;
                // V4 relabels the banner as the classic-window image and uses its own timeout
                // description.
                Branding_BannerDescription = "Image that is displayed in classic PSADT windows. Recommended size: 900 x 125.";
                Branding_BannerHeader = "Banner (Classic)";
                InstallationUI_TimeoutDescription = "Time in seconds to automatically timeout installation dialogs. Default is 55 minutes so that dialogs timeout before Intune times out.";

                Toolkit_OobeDetection = configV4.Toolkit_OobeDetection;
                Toolkit_CompanyName = configV4.Toolkit_CompanyName;
                Toolkit_SessionDetection = configV4.Toolkit_SessionDetection;
                Ui_BalloonTitle = configV4.UI_BalloonTitle;
                Ui_DialogStyle = configV4.UI_DialogStyle;
                Ui_FluentAccentColor = configV4.UI_FluentAccentColor;
                // Set explicitly because the change hook does not run when Ui_FluentAccentColor
                // already holds the same value. For example, on a first load both start at their
                // defaults, null and false; a null colour from the config leaves the property
                // unchanged, and without this line the flag would stay false.
                Is_UI_FluentAccentColorEmpty = string.IsNullOrEmpty(configV4.UI_FluentAccentColor);

                // These V4 flags use the V4 interface's own IsToolkit_OptionsEnabled. The UI_
                // names are literals because the properties here are spelled Ui_.
                Toolkit_OobeDetectionEnabled = configV4.IsToolkit_OptionsEnabled(nameof(Toolkit_OobeDetection));
                Toolkit_CompanyNameEnabled = configV4.IsToolkit_OptionsEnabled(nameof(Toolkit_CompanyName));
                Toolkit_SessionDetectionEnabled = configV4.IsToolkit_OptionsEnabled(nameof(Toolkit_SessionDetection));
                Ui_BalloonTitleEnabled = configV4.IsToolkit_OptionsEnabled("UI_BalloonTitle");
                Ui_DialogStyleEnabled = configV4.IsToolkit_OptionsEnabled("UI_DialogStyle");
                Ui_FluentAccentColorEnabled = configV4.IsToolkit_OptionsEnabled("UI_FluentAccentColor");

                // -- DO WORK FOR V3 -- //
                Branding_PathToToastLogo = null;
                // For a V4 project the V3-only toast values and their flags are cleared, together
                // with the toast logo above.
                Toast_Disable = false;
                Toast_AppName = null;

                Toast_DisableEnabled = false;
                Toast_AppNameEnabled = false;
            }
        }

        /// <summary>
        /// Mirrors DoRead in reverse: shared options go straight to project.Config, then
        /// version-only options go through the V3 or V4 interface. Enabled flags, Languages and the
        /// description texts are never written.
        /// </summary>
        protected override void DoWrite(AppDeployToolkitProject project)
        {
            project.Config.Assets_Banner = Branding_PathToBanner;
            project.Config.Assets_Logo = Branding_PathToLogo;
            project.Config.Toolkit_RequireAdmin = Toolkit_RequireAdmin;
            project.Config.Toolkit_TempPath = Toolkit_TempPath;
            project.Config.Toolkit_RegPath = Toolkit_RegPath;
            project.Config.Toolkit_LogPath = Toolkit_LogPath;
            project.Config.Toolkit_RegPathNoAdminRights = Toolkit_RegPathNoAdminRights;
            project.Config.Toolkit_TempPathNoAdminRights = Toolkit_TempPathNoAdminRights;
            project.Config.Toolkit_LogPathNoAdminRights = Toolkit_LogPathNoAdminRights;
            project.Config.Toolkit_CompressLogs = Toolkit_CompressLogs;
            project.Config.Toolkit_LogStyle = Toolkit_LogStyle;
            project.Config.Toolkit_LogDebugMessage = Toolkit_LogDebugMessage;
            project.Config.Toolkit_LogMaxSize = Toolkit_LogMaxSize;
            project.Config.Toolkit_LogWriteToHost = Toolkit_LogWriteToHost;
            project.Config.Toolkit_LogAppend = Toolkit_LogAppend;
            project.Config.Toolkit_LogMaxHistory = Toolkit_LogMaxHistory;
            project.Config.Toolkit_UseRobocopy = Toolkit_UseRobocopy;
            project.Config.Toolkit_CachePath = Toolkit_CachePath;

            project.Config.MSI_LoggingOptions = Msi_LoggingOptions;

            // For IsV414Project an empty MSI log path is saved as null rather than as text; for
            // any other project the value is saved as it stands.
            if (IsV414Project && Msi_LogPath.IsEmpty())
            {
                project.Config.MSI_LogPath = null;
            }
            else
            {
                project.Config.MSI_LogPath = Msi_LogPath;
            }

            // The same empty-to-null rule applies to the log path used without admin rights.
            if (IsV414Project && Msi_LogPathNoAdminRights.IsEmpty())
            {
                project.Config.MSI_LogPathNoAdminRights = null;
            }
            else
            {
                project.Config.MSI_LogPathNoAdminRights = Msi_LogPathNoAdminRights;
            }

            project.Config.MSI_InstallParams = Msi_InstallParams;
            project.Config.MSI_SilentParams = Msi_SilentParams;
            project.Config.MSI_UninstallParams = Msi_UninstallParams;
            project.Config.MSI_MutexWaitTime = Msi_MutexWaitTime;

            // For any V4 project the "None" choice, the empty code, is saved as null, undoing the
            // conversion in DoRead; a V3 project stores the value as it stands.
            if (IsV4Project && InstallationUI_LanguageOverride.IsEmpty())
            {
                project.Config.InstallationUI_LanguageOverride = null;
            }
            else
            {
                project.Config.InstallationUI_LanguageOverride = InstallationUI_LanguageOverride;
            }
            project.Config.ShowBalloonNotifications = ShowBalloonNotifications;
            project.Config.InstallationUI_Timeout = InstallationUI_Timeout;
            project.Config.InstallationUI_ExitCode = InstallationUI_ExitCode;
            project.Config.InstallationDefer_ExitCode = InstallationDefer_ExitCode;
            project.Config.InstallationPrompt_PersistInterval = InstallationPrompt_PersistInterval;
            project.Config.InstallationRestartPrompt_PersistInterval = InstallationRestartPrompt_PersistInterval;
            project.Config.InstallationPromptToSave_Timeout = InstallationPromptToSave_Timeout;
            project.Config.InstallationWelcomePrompt_DynamicRunningProcessEvaluation = InstallationWelcomePrompt_DynamicRunningProcessEvaluation;
            project.Config.InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval = InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval;

            // Toast settings go only to a V3 config. The toast values cleared in DoRead for a V4
            // project are never written anywhere.
            if (project.Config is AppDeployToolkit.V3.IAdtConfig v3)
            {
                // --- DO WORK FOR V3 --- //
                v3.Toast_Disable = Toast_Disable;
                v3.Toast_AppName = Toast_AppName;
                v3.Assets_Toast = Branding_PathToToastLogo;
            }

            // V4-only options go only to a V4 config. A colour cleared by ResetFluentAccentColor
            // is written as the empty string, not null.
            if (project.Config is AppDeployToolkit.V4.IAdtConfig v4)
            {
                // --- DO WORK FOR V4 --- //
                v4.Assets_LogoDark = Branding_PathToLogoDark;
                v4.Toolkit_OobeDetection = Toolkit_OobeDetection;
                v4.Toolkit_CompanyName = Toolkit_CompanyName;
                v4.Toolkit_SessionDetection = Toolkit_SessionDetection;
                v4.UI_DialogStyle = Ui_DialogStyle;
                v4.UI_FluentAccentColor = Ui_FluentAccentColor;
                v4.UI_BalloonTitle = Ui_BalloonTitle;
            }
        }

        /// <summary>
        /// Clears the page's values and flags: strings and Languages become null, booleans false,
        /// and numbers 0.
        /// </summary>
        protected override void DoReset()
        {
            Branding_BannerDescription = null;
            Branding_BannerHeader = null;
            Branding_PathToBanner = null;
            Branding_PathToLogo = null;
            Branding_PathToLogoDark = null;
            Branding_PathToToastLogo = null;
            // Dropping Languages empties the language choices until the next DoRead rebuilds them.
            Languages = null;
            Toolkit_RequireAdmin = false;
            Toolkit_TempPath = null;
            Toolkit_RegPath = null;
            Toolkit_LogPath = null;
            Toolkit_TempPathNoAdminRights = null;
            Toolkit_RegPathNoAdminRights = null;
            Toolkit_UseRobocopy = false;
            Toolkit_CachePath = null;
            Toolkit_LogPathNoAdminRights = null;
            Toolkit_CompanyName = null;
            Toolkit_CompressLogs = false;
            Toolkit_LogStyle = null;
            Toolkit_LogDebugMessage = false;
            Toolkit_LogMaxSize = 0;
            Toolkit_LogWriteToHost = false;
            Toolkit_LogAppend = false;
            Toolkit_LogMaxHistory = 0;
            Toolkit_OobeDetection = false;
            Toolkit_SessionDetection = false;
            Msi_LoggingOptions = null;
            Msi_LogPath = null;
            Msi_LogPathNoAdminRights = null;
            Msi_InstallParams = null;
            Msi_SilentParams = null;
            Msi_UninstallParams = null;
            Msi_MutexWaitTime = 0;
            InstallationUI_LanguageOverride = null;
            ShowBalloonNotifications = false;
            InstallationUI_Timeout = 0;
            InstallationUI_ExitCode = 0;
            InstallationDefer_ExitCode = 0;
            InstallationPrompt_PersistInterval = 0;
            InstallationRestartPrompt_PersistInterval = 0;
            InstallationPromptToSave_Timeout = 0;
            InstallationWelcomePrompt_DynamicRunningProcessEvaluation = false;
            InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval = 0;
            Ui_DialogStyle = null;
            Ui_BalloonTitle = null;
            // Moving the colour to null fires the change hook, so Is_UI_FluentAccentColorEmpty
            // becomes true whenever the colour had a value.
            Ui_FluentAccentColor = null;
            Toast_Disable = false;
            Toast_AppName = null;

            // All the Enabled flags are turned off below, grouped as in DoRead.
            Branding_PathToLogoDarkEnabled = false;
            Toolkit_RequireAdminEnabled = false;
            Toolkit_TempPathEnabled = false;
            Toolkit_RegPathEnabled = false;
            Toolkit_LogPathEnabled = false;
            Toolkit_TempPathNoAdminRightsEnabled = false;
            Toolkit_RegPathNoAdminRightsEnabled = false;
            Toolkit_LogPathNoAdminRightsEnabled = false;
            Toolkit_CompressLogsEnabled = false;
            Toolkit_LogStyleEnabled = false;
            Toolkit_LogDebugMessageEnabled = false;
            Toolkit_LogMaxSizeEnabled = false;
            Toolkit_LogWriteToHostEnabled = false;
            Toolkit_LogAppendEnabled = false;
            Toolkit_LogMaxHistoryEnabled = false;
            Toolkit_UseRobocopyEnabled = false;
            Toolkit_CachePathEnabled = false;

            Msi_LoggingOptionsEnabled = false;
            Msi_LogPathEnabled = false;
            Msi_LogPathNoAdminRightsEnabled = false;
            Msi_InstallParamsEnabled = false;
            Msi_SilentParamsEnabled = false;
            Msi_UninstallParamsEnabled = false;
            Msi_MutexWaitTimeEnabled = false;

            InstallationUI_LanguageOverrideEnabled = false;
            ShowBalloonNotificationsEnabled = false;
            InstallationUI_TimeoutEnabled = false;
            InstallationUI_ExitCodeEnabled = false;
            InstallationDefer_ExitCodeEnabled = false;
            InstallationPrompt_PersistIntervalEnabled = false;
            InstallationRestartPrompt_PersistIntervalEnabled = false;
            InstallationPromptToSave_TimeoutEnabled = false;
            InstallationWelcomePrompt_DynamicRunningProcessEvaluationEnabled = false;
            InstallationWelcomePrompt_DynamicRunningProcessEvaluationIntervalEnabled = false;

            Toast_DisableEnabled = false;
            Toast_AppNameEnabled = false;

            Toolkit_OobeDetectionEnabled = false;
            Toolkit_SessionDetectionEnabled = false;
            Toolkit_CompanyNameEnabled = false;
            Ui_BalloonTitleEnabled = false;
            Ui_DialogStyleEnabled = false;
            Ui_FluentAccentColorEnabled = false;
        }

        protected override bool EvaluateIfEditable(AppDeployToolkitProject project)
        {
            // Editable only when the project has a config, since DoRead and DoWrite dereference
            // project.Config without a null check.
            return project.Config is not null;
        }

        [RelayCommand]
        private async Task SelectBanner()
        {
            // PickFile receives the allowed extensions. A null result means nothing was chosen and
            // the path is left unchanged; otherwise the picked file's full path is stored as it
            // stands.
            IStorageFile result = await _dialogManager.PickFile([".png"]);
            if (result is not null)
            {
                Branding_PathToBanner = result.Path;
            }
        }

        [RelayCommand]
        private async Task SelectV3Logo()
        {
            // V3 logos are .ico files while the V4 logo command asks for .png, but both write the
            // same Branding_PathToLogo.
            IStorageFile result = await _dialogManager.PickFile([".ico"]);
            if (result is not null)
            {
                Branding_PathToLogo = result.Path;
            }
        }

        [RelayCommand]
        private async Task SelectV4Logo()
        {
            IStorageFile result = await _dialogManager.PickFile([".png"]);
            if (result is not null)
            {
                Branding_PathToLogo = result.Path;
            }
        }

        [RelayCommand]
        private async Task SelectV4LogoDark()
        {
            // Only this command sets the V4 dark-mode logo path, which DoWrite saves as
            // Assets_LogoDark.
            IStorageFile result = await _dialogManager.PickFile([".png"]);
            if (result is not null)
            {
                Branding_PathToLogoDark = result.Path;
            }
        }

        [RelayCommand]
        private async Task SelectToastLogo()
        {
            // Sets the V3 toast logo, which DoWrite saves as Assets_Toast on a V3 config.
            IStorageFile result = await _dialogManager.PickFile([".png"]);
            if (result is not null)
            {
                Branding_PathToToastLogo = result.Path;
            }
        }

        [RelayCommand]
        private async Task PickAccentColor()
        {
            // The dialog starts from the current hex colour, converted to a Color by
            // PSADTHelpers.HexColorToColor.
            PickColorDialogViewModel vm = new(Helpers.PSADTHelpers.HexColorToColor(Ui_FluentAccentColor));

            ContentDialogResult result = await _dialogManager.ShowDialogAsync(vm);
            // Only the primary button applies the choice; any other result leaves the colour
            // unchanged. The chosen Color is converted back to a hex string.
            if (result is ContentDialogResult.Primary)
            {
                Ui_FluentAccentColor = Helpers.PSADTHelpers.ColorToHexColor(vm.Color);
            }
        }

        [RelayCommand]
        private void ResetFluentAccentColor()
        {
            // Empty string rather than null: the change hook marks the colour as empty, and
            // DoWrite sends the empty string to a V4 config.
            Ui_FluentAccentColor = string.Empty;
        }
    }
}
