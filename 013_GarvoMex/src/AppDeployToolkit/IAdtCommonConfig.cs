namespace GarvoMex.AppDeployToolkit
{
    /// <summary>
    /// The toolkit options both major versions have (v3 AppDeployToolkitConfig.xml, v4 config.psd1).
    /// The IsToolkit_*Enabled methods tell whether the configuration holds an option.
    /// </summary>
    public interface IAdtCommonConfig
    {
        /// <summary>
        /// The version of the toolkit of the same major version that ships with the app.
        /// </summary>
        string LatestVersion { get; }

        string Assets_Logo { get; set; }
        string Assets_Banner { get; set; }

        string Toolkit_CachePath { get; set; }
        bool Toolkit_CompressLogs { get; set; }
        bool Toolkit_LogAppend { get; set; }
        bool Toolkit_LogDebugMessage { get; set; }
        int Toolkit_LogMaxHistory { get; set; }
        int Toolkit_LogMaxSize { get; set; }
        string Toolkit_LogPath { get; set; }
        string Toolkit_LogPathNoAdminRights { get; set; }
        string Toolkit_LogStyle { get; set; }
        bool Toolkit_LogWriteToHost { get; set; }
        string Toolkit_RegPath { get; set; }
        string Toolkit_RegPathNoAdminRights { get; set; }
        bool Toolkit_RequireAdmin { get; set; }
        string Toolkit_TempPath { get; set; }
        string Toolkit_TempPathNoAdminRights { get; set; }
        bool Toolkit_UseRobocopy { get; set; }

        string MSI_InstallParams { get; set; }
        string MSI_LoggingOptions { get; set; }
        string MSI_LogPath { get; set; }
        string MSI_LogPathNoAdminRights { get; set; }
        int MSI_MutexWaitTime { get; set; }
        string MSI_SilentParams { get; set; }
        string MSI_UninstallParams { get; set; }

        bool ShowBalloonNotifications { get; set; }
        int InstallationDefer_ExitCode { get; set; }
        int InstallationPrompt_PersistInterval { get; set; }
        int InstallationPromptToSave_Timeout { get; set; }
        int InstallationRestartPrompt_PersistInterval { get; set; }
        int InstallationUI_ExitCode { get; set; }
        string InstallationUI_LanguageOverride { get; set; }
        int InstallationUI_Timeout { get; set; }
        bool InstallationWelcomePrompt_DynamicRunningProcessEvaluation { get; set; }
        int InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval { get; set; }

        bool IsToolkit_OptionsEnabled(string option);
        bool IsToolkit_MSIOptionsEnabled(string option);
        bool IsToolkit_UIOptionsEnabled(string option);
        bool IsToolkit_Toast_OptionsEnabled(string option);

        /// <summary>
        /// Writes the configuration into the project folder targetDirPath.
        /// </summary>
        void Save(string targetDirPath, bool saveAsTemplate);
    }
}
