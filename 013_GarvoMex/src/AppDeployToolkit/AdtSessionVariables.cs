/*
 * Holds the deployment session settings of a toolkit script as plain properties and moves them
 * between those properties and the script text. Each setting has a regex group parser that a
 * derived class supplies, so the derived class decides where in the text each value lives. Read
 * pulls every value out of the content. Write pushes every value back in the same order, replacing
 * the caller's string through the ref parameter.
 */
using GarvoMex.AppDeployToolkit.RegularExpressions;

namespace GarvoMex.AppDeployToolkit
{
    internal abstract class AdtSessionVariables : IAdtSessionVariables
    {
        /// <summary>
        /// Each parser property must return an object, because Read and Write call into all of them
        /// without a null check.
        /// </summary>
        protected abstract RegexGroupParser<string> DeployModeParser { get; }
        protected abstract RegexGroupParser<bool> SuppressRebootPassThruParser { get; }
        protected abstract RegexGroupParser<bool> IsTerminalServerModeParser { get; }
        protected abstract RegexGroupParser<string> AppNameParser { get; }
        protected abstract RegexGroupParser<string> AppVersionParser { get; }
        protected abstract RegexGroupParser<string> AppVendorParser { get; }
        protected abstract RegexGroupParser<string> AppArchitectureParser { get; }
        protected abstract RegexGroupParser<string> AppLanguageParser { get; }
        protected abstract RegexGroupParser<string> AppRevisionParser { get; }
        protected abstract RegexGroupParser<string> AppScriptDateParser { get; }
        protected abstract RegexGroupParser<string> AppScriptAuthorParser { get; }
        protected abstract RegexGroupParser<string> DeployAppScriptVersionParser { get; }

        /// <summary>
        /// These public values are what Read fills and what Write puts back into the text.
        /// </summary>
        public string DeployMode { get; set; }
        public bool SuppressRebootPassThru { get; set; }
        public bool IsTerminalServerMode { get; set; }
        public string AppName { get; set; }
        public string AppVersion { get; set; }
        public string AppVendor { get; set; }
        public string AppArchitecture { get; set; }
        public string AppLanguage { get; set; }
        public string AppRevision { get; set; }
        public string AppScriptAuthor { get; set; }
        public string AppScriptDate { get; set; }
        public string DeployAppScriptVersion { get; set; }

        /// <summary>
        /// Overwrites all twelve properties from the same content, so the values left over from an
        /// earlier Read are lost; derived classes can override to read more values.
        /// </summary>
        public virtual void Read(string content)
        {
            // Only DeployMode goes through ReadWithNull; every other value uses Read.
            DeployMode = DeployModeParser.ReadWithNull(content);
            SuppressRebootPassThru = SuppressRebootPassThruParser.Read(content);
            IsTerminalServerMode = IsTerminalServerModeParser.Read(content);
            AppName = AppNameParser.Read(content);
            AppVersion = AppVersionParser.Read(content);
            AppVendor = AppVendorParser.Read(content);
            AppArchitecture = AppArchitectureParser.Read(content);
            AppLanguage = AppLanguageParser.Read(content);
            AppRevision = AppRevisionParser.Read(content);
            AppScriptDate = AppScriptDateParser.Read(content);
            AppScriptAuthor = AppScriptAuthorParser.Read(content);
            DeployAppScriptVersion = DeployAppScriptVersionParser.Read(content);
        }

        /// <summary>
        /// Each parser gets the content as rewritten by the parser before it, so the final string
        /// carries all twelve values, and a later parser sees the earlier edits.
        /// </summary>
        public virtual void Write(ref string content)
        {
            content = DeployModeParser.Write(content, DeployMode);
            content = SuppressRebootPassThruParser.Write(content, SuppressRebootPassThru);
            content = IsTerminalServerModeParser.Write(content, IsTerminalServerMode);
            content = AppNameParser.Write(content, AppName);
            content = AppVersionParser.Write(content, AppVersion);
            content = AppVendorParser.Write(content, AppVendor);
            content = AppArchitectureParser.Write(content, AppArchitecture);
            content = AppLanguageParser.Write(content, AppLanguage);
            content = AppRevisionParser.Write(content, AppRevision);
            content = AppScriptDateParser.Write(content, AppScriptDate);
            content = AppScriptAuthorParser.Write(content, AppScriptAuthor);
            content = DeployAppScriptVersionParser.Write(content, DeployAppScriptVersion);
        }
    }
}
