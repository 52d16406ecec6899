/*
 * Merges two config.psd1 files of a deployment project into one view: the project's own Config
 * copy and the copy under the PSAppDeployToolkit folder. Each option property except LatestVersion
 * reads through GetValue. GetValue takes the value from the user file when that file holds the
 * option and falls back to the module file otherwise. Every setter writes only to the user file.
 * The option checks also look at the user file first and then the module file. Save consolidates
 * the user file with the module file and writes out only the user file.
 */
using System;
using System.IO;

namespace GarvoMex.AppDeployToolkit.V4
{
    internal class AdtMultiSourceConfig : IAdtConfig
    {
        /// <summary>
        /// Loaded from the project's Config\config.psd1. It is the only object the setters change
        /// and the only one Save writes, so it wins over the module copy wherever it holds an
        /// option.
        /// </summary>
        private readonly AdtConfig _userConfig;
        /// <summary>
        /// Loaded from PSAppDeployToolkit\Config\config.psd1. It is only read here: it supplies
        /// fallback values and is passed to ConsolidateWith on Save.
        /// </summary>
        private readonly AdtConfig _moduleConfig;

        /// <summary>
        /// Both paths come from projectPath, and both configs are created here at once. For
        /// example, projectPath "C:\Pkg" gives "C:\Pkg\Config\config.psd1" for the user file and
        /// "C:\Pkg\PSAppDeployToolkit\Config\config.psd1" for the module file.
        /// </summary>
        public AdtMultiSourceConfig(string projectPath)
        {
            var userConfigPath = Path.Combine(projectPath, "Config", "config.psd1");
            var moduleConfigPath = Path.Combine(projectPath, "PSAppDeployToolkit", "Config", "config.psd1");

            this._userConfig = new AdtConfig(userConfigPath);
            this._moduleConfig = new AdtConfig(moduleConfigPath);
        }

        /// <summary>
        /// Unlike the option properties, this has no fallback to the module file and no setter; it
        /// always reports the user config's value.
        /// </summary>
        public string LatestVersion => this._userConfig.LatestVersion;

        /// <summary>
        /// Each option property follows this pattern. The getter passes its own nameof as the
        /// option name, so the property name must match the key the AdtConfig presence check looks
        /// for, or the value reads as the type's default. The setter writes only into the user
        /// config, never the module one.
        /// </summary>
        public string Assets_Logo { get => this.GetValue(provider => provider.Assets_Logo, nameof(this.Assets_Logo)); set => this._userConfig.Assets_Logo = value; }

        public string Assets_LogoDark { get => this.GetValue(provider => provider.Assets_LogoDark, nameof(this.Assets_LogoDark)); set => this._userConfig.Assets_LogoDark = value; }

        public string Assets_Banner { get => this.GetValue(provider => provider.Assets_Banner, nameof(this.Assets_Banner)); set => this._userConfig.Assets_Banner = value; }

        public string Toolkit_CachePath { get => this.GetValue(provider => provider.Toolkit_CachePath, nameof(this.Toolkit_CachePath)); set => this._userConfig.Toolkit_CachePath = value; }

        /// <summary>
        /// A bool option present in neither file reads as false, because GetValue returns
        /// default(T).
        /// </summary>
        public bool Toolkit_CompressLogs { get => this.GetValue(provider => provider.Toolkit_CompressLogs, nameof(this.Toolkit_CompressLogs)); set => this._userConfig.Toolkit_CompressLogs = value; }

        public string Toolkit_CompanyName { get => this.GetValue(provider => provider.Toolkit_CompanyName, nameof(this.Toolkit_CompanyName)); set => this._userConfig.Toolkit_CompanyName = value; }

        public bool Toolkit_LogAppend { get => this.GetValue(provider => provider.Toolkit_LogAppend, nameof(this.Toolkit_LogAppend)); set => this._userConfig.Toolkit_LogAppend = value; }

        public bool Toolkit_LogDebugMessage { get => this.GetValue(provider => provider.Toolkit_LogDebugMessage, nameof(this.Toolkit_LogDebugMessage)); set => this._userConfig.Toolkit_LogDebugMessage = value; }

        /// <summary>
        /// An int option present in neither file reads as 0, not as some built-in limit, so callers
        /// cannot tell "absent" from an explicit zero.
        /// </summary>
        public int Toolkit_LogMaxHistory { get => this.GetValue(provider => provider.Toolkit_LogMaxHistory, nameof(this.Toolkit_LogMaxHistory)); set => this._userConfig.Toolkit_LogMaxHistory = value; }

        public int Toolkit_LogMaxSize { get => this.GetValue(provider => provider.Toolkit_LogMaxSize, nameof(this.Toolkit_LogMaxSize)); set => this._userConfig.Toolkit_LogMaxSize = value; }

        /// <summary>
        /// A string option present in neither file reads as null, since default(string) is null.
        /// </summary>
        public string Toolkit_LogPath { get => this.GetValue(provider => provider.Toolkit_LogPath, nameof(this.Toolkit_LogPath)); set => this._userConfig.Toolkit_LogPath = value; }

        public string Toolkit_LogPathNoAdminRights { get => this.GetValue(provider => provider.Toolkit_LogPathNoAdminRights, nameof(this.Toolkit_LogPathNoAdminRights)); set => this._userConfig.Toolkit_LogPathNoAdminRights = value; }

        public string Toolkit_LogStyle { get => this.GetValue(provider => provider.Toolkit_LogStyle, nameof(this.Toolkit_LogStyle)); set => this._userConfig.Toolkit_LogStyle = value; }

        public bool Toolkit_LogWriteToHost { get => this.GetValue(provider => provider.Toolkit_LogWriteToHost, nameof(this.Toolkit_LogWriteToHost)); set => this._userConfig.Toolkit_LogWriteToHost = value; }

        public string Toolkit_RegPath { get => this.GetValue(provider => provider.Toolkit_RegPath, nameof(this.Toolkit_RegPath)); set => this._userConfig.Toolkit_RegPath = value; }

        public string Toolkit_RegPathNoAdminRights { get => this.GetValue(provider => provider.Toolkit_RegPathNoAdminRights, nameof(this.Toolkit_RegPathNoAdminRights)); set => this._userConfig.Toolkit_RegPathNoAdminRights = value; }

        public bool Toolkit_RequireAdmin { get => this.GetValue(provider => provider.Toolkit_RequireAdmin, nameof(this.Toolkit_RequireAdmin)); set => this._userConfig.Toolkit_RequireAdmin = value; }

        public string Toolkit_TempPath { get => this.GetValue(provider => provider.Toolkit_TempPath, nameof(this.Toolkit_TempPath)); set => this._userConfig.Toolkit_TempPath = value; }

        public string Toolkit_TempPathNoAdminRights { get => this.GetValue(provider => provider.Toolkit_TempPathNoAdminRights, nameof(this.Toolkit_TempPathNoAdminRights)); set => this._userConfig.Toolkit_TempPathNoAdminRights = value; }

        public bool Toolkit_UseRobocopy { get => this.GetValue(provider => provider.Toolkit_UseRobocopy, nameof(this.Toolkit_UseRobocopy)); set => this._userConfig.Toolkit_UseRobocopy = value; }

        public bool Toolkit_OobeDetection { get => this.GetValue(provider => provider.Toolkit_OobeDetection, nameof(this.Toolkit_OobeDetection)); set => this._userConfig.Toolkit_OobeDetection = value; }

        public bool Toolkit_SessionDetection { get => this.GetValue(provider => provider.Toolkit_SessionDetection, nameof(this.Toolkit_SessionDetection)); set => this._userConfig.Toolkit_SessionDetection = value; }

        public string MSI_InstallParams { get => this.GetValue(provider => provider.MSI_InstallParams, nameof(this.MSI_InstallParams)); set => this._userConfig.MSI_InstallParams = value; }

        public string MSI_LoggingOptions { get => this.GetValue(provider => provider.MSI_LoggingOptions, nameof(this.MSI_LoggingOptions)); set => this._userConfig.MSI_LoggingOptions = value; }

        public string MSI_LogPath { get => this.GetValue(provider => provider.MSI_LogPath, nameof(this.MSI_LogPath)); set => this._userConfig.MSI_LogPath = value; }

        public string MSI_LogPathNoAdminRights { get => this.GetValue(provider => provider.MSI_LogPathNoAdminRights, nameof(this.MSI_LogPathNoAdminRights)); set => this._userConfig.MSI_LogPathNoAdminRights = value; }

        public int MSI_MutexWaitTime { get => this.GetValue(provider => provider.MSI_MutexWaitTime, nameof(this.MSI_MutexWaitTime)); set => this._userConfig.MSI_MutexWaitTime = value; }

        public string MSI_SilentParams { get => this.GetValue(provider => provider.MSI_SilentParams, nameof(this.MSI_SilentParams)); set => this._userConfig.MSI_SilentParams = value; }

        public string MSI_UninstallParams { get => this.GetValue(provider => provider.MSI_UninstallParams, nameof(this.MSI_UninstallParams)); set => this._userConfig.MSI_UninstallParams = value; }

        public bool ShowBalloonNotifications { get => this.GetValue(provider => provider.ShowBalloonNotifications, nameof(this.ShowBalloonNotifications)); set => this._userConfig.ShowBalloonNotifications = value; }

        public int InstallationDefer_ExitCode { get => this.GetValue(provider => provider.InstallationDefer_ExitCode, nameof(this.InstallationDefer_ExitCode)); set => this._userConfig.InstallationDefer_ExitCode = value; }

        public int InstallationPrompt_PersistInterval { get => this.GetValue(provider => provider.InstallationPrompt_PersistInterval, nameof(this.InstallationPrompt_PersistInterval)); set => this._userConfig.InstallationPrompt_PersistInterval = value; }

        public int InstallationPromptToSave_Timeout { get => this.GetValue(provider => provider.InstallationPromptToSave_Timeout, nameof(this.InstallationPromptToSave_Timeout)); set => this._userConfig.InstallationPromptToSave_Timeout = value; }

        public int InstallationRestartPrompt_PersistInterval { get => this.GetValue(provider => provider.InstallationRestartPrompt_PersistInterval, nameof(this.InstallationRestartPrompt_PersistInterval)); set => this._userConfig.InstallationRestartPrompt_PersistInterval = value; }

        public int InstallationUI_ExitCode { get => this.GetValue(provider => provider.InstallationUI_ExitCode, nameof(this.InstallationUI_ExitCode)); set => this._userConfig.InstallationUI_ExitCode = value; }

        public string InstallationUI_LanguageOverride { get => this.GetValue(provider => provider.InstallationUI_LanguageOverride, nameof(this.InstallationUI_LanguageOverride)); set => this._userConfig.InstallationUI_LanguageOverride = value; }

        public int InstallationUI_Timeout { get => this.GetValue(provider => provider.InstallationUI_Timeout, nameof(this.InstallationUI_Timeout)); set => this._userConfig.InstallationUI_Timeout = value; }

        /// <summary>
        /// The property name is split across lines, but nameof still yields the full single
        /// identifier used as the option key.
        /// </summary>
        public bool
            InstallationWelcomePrompt_DynamicRunningProcessEvaluation
        { get => this.GetValue(provider => provider.InstallationWelcomePrompt_DynamicRunningProcessEvaluation, nameof(this.InstallationWelcomePrompt_DynamicRunningProcessEvaluation)); set => this._userConfig.InstallationWelcomePrompt_DynamicRunningProcessEvaluation = value; }

        public int
            InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval
        { get => this.GetValue(provider => provider.InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval, nameof(this.InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval)); set => this._userConfig.InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval = value; }

        public string UI_BalloonTitle { get => this.GetValue(provider => provider.UI_BalloonTitle, nameof(this.UI_BalloonTitle)); set => this._userConfig.UI_BalloonTitle = value; }

        public string UI_DialogStyle { get => this.GetValue(provider => provider.UI_DialogStyle, nameof(this.UI_DialogStyle)); set => this._userConfig.UI_DialogStyle = value; }

        public string UI_FluentAccentColor { get => this.GetValue(provider => provider.UI_FluentAccentColor, nameof(this.UI_FluentAccentColor)); set => this._userConfig.UI_FluentAccentColor = value; }

        /// <summary>
        /// True if either file holds the option. The user file is asked first, and the module file
        /// is asked only when the user file lacks the option.
        /// </summary>
        public bool IsToolkitOptionPresent(string option)
        {
            return this._userConfig.IsToolkitOptionPresent(option)
                || this._moduleConfig.IsToolkitOptionPresent(option);
        }

        /// <summary>
        /// This and the three checks below all reduce to the same presence test. The category in
        /// the method name plays no part, and a present option counts as enabled whatever its
        /// value.
        /// </summary>
        public bool IsToolkit_MSIOptionsEnabled(string option)
        {
            return this.IsToolkitOptionPresent(option);
        }

        public bool IsToolkit_OptionsEnabled(string option)
        {
            return this.IsToolkitOptionPresent(option);
        }

        public bool IsToolkit_Toast_OptionsEnabled(string option)
        {
            return this.IsToolkitOptionPresent(option);
        }

        public bool IsToolkit_UIOptionsEnabled(string option)
        {
            return this.IsToolkitOptionPresent(option);
        }

        /// <summary>
        /// The user config is consolidated with the module config before saving. Only the user
        /// config is then written to targetDirPath, so the module file on disk stays untouched.
        /// saveAsTemplate is passed through unchanged.
        /// </summary>
        public void Save(string targetDirPath, bool saveAsTemplate)
        {
            this._userConfig.ConsolidateWith(this._moduleConfig);
            this._userConfig.Save(targetDirPath, saveAsTemplate);
        }

        /// <summary>
        /// Picks the source by presence, not by value. An option the user file holds with an empty
        /// or false value still hides the module's value. For example, GetValue(p =&gt;
        /// p.Toolkit_LogMaxSize, "Toolkit_LogMaxSize") returns the user's number if the user file
        /// has that key, otherwise the module's, otherwise 0.
        /// </summary>
        private T GetValue<T>(Func<AdtConfig, T> provider, string optionName)
        {
            if (this._userConfig.IsToolkitOptionPresent(optionName))
            {
                return provider(this._userConfig);
            }
            else if (this._moduleConfig.IsToolkitOptionPresent(optionName))
            {
                return provider(this._moduleConfig);
            }
            // Neither file holds the option, so the result is null, false or 0 depending on T.
            return default;
        }
    }
}
