/*
 * Loads and applies MSIX validation rules, which are regex-based checks run against the files and
 * registry entries captured in a package diff. LoadRules compares the rules version held in
 * MsixValidationConfig with the version reported by the remote rules service. It downloads and
 * saves newer rules when the local set is older or either side cannot be read. Validate then runs
 * every rule through ExecuteRule, which appends findings to one shared list, so rules later in the
 * list can see earlier findings. Rule text is signature-checked against an embedded certificate
 * before it is parsed as JSON.
 */
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Msi.Builder;
using BriroVex.Config;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;
using IWshRuntimeLibrary;
using System.Threading.Tasks;
using System.IO;
using SelraTix.Shared;
using SelraTix.Common;
using SelraTix.Security.Cryptography.Xml;

namespace BriroVex.MsixValidation
{
    public class MsixValidationService
    {
        /// <summary>
        /// Text that replaces every finding's Path after validation when no professional license is
        /// active.
        /// </summary>
        private static readonly string ProText = "Available only with professional license";

        /// <summary>
        /// Returns either a rule list or an Error message. Remote failures fall back to local
        /// rules, and Error can be set while Rules is still filled from the local copy.
        /// </summary>
        public async Task<MsixValidationRules> LoadRules()
        {
            var result = new MsixValidationRules();
            var msixValidationConfig = DependencyManager.Find<MsixValidationConfig>();
            // Null when the request fails or the service answers with a non-success status.
            var latestVersion = await GetApiResult(msixValidationConfig.RulesServiceUrl + "/api/GetValidationRulesVersion?code=YOUR_FUNCTION_KEY").ConfigureAwait(false);
            var rulesConfigValidations = ReadRules(msixValidationConfig.Rules);
            var rulesToUseInValidation = rulesConfigValidations;
            // Download when the version is unknown, the local rules are unreadable, or remote is
            // newer, e.g. remote "1.3" against local "1.2". The null checks come first, so
            // Version.Parse is only reached with both values present.
            if (latestVersion == null || rulesConfigValidations == null || Version.Parse(latestVersion) > Version.Parse(rulesToUseInValidation.Version))
            {
                var latestValidationsDownloaded = await GetApiResult(msixValidationConfig.RulesServiceUrl + "/api/GetValidationRules?code=YOUR_FUNCTION_KEY").ConfigureAwait(false);
                var latestValidations = ReadRules(latestValidationsDownloaded);
                if (latestValidations == null)
                {
                    result.Error = "Application failed to download latest MSIX validation rules from remote server. Local MSIX validation rules will be used.";
                }
                else
                {
                    rulesToUseInValidation = latestValidations;
                    // The raw signed text is saved rather than the parsed object, so the next
                    // ReadRules call verifies it again.
                    msixValidationConfig.Rules = latestValidationsDownloaded;
                    msixValidationConfig.Save();
                }
            }

            // Reached with null only when the local rules were unreadable and the download also
            // failed, since a successful download replaces them.
            if (rulesToUseInValidation == null)
            {
                result.Error = "Application failed to download latest MSIX validation rules from remote server and load local validations file. Validation will not be executed.";
            }
            else
            {
                result.Rules = rulesToUseInValidation.Rules;
            }
            return result;
        }

        /// <summary>
        /// Null rules or an empty rule list yield an empty list. Each rule is passed to SafeInvoke
        /// separately, and all rules add to the same list.
        /// </summary>
        public List<MsixValidationResult> Validate(IEnumerable<string> fileDiff, IEnumerable<RegistryImportItem> registryDiff, MsixValidationRules rules)
        {
            var listOfValidations = new List<MsixValidationResult>();
            if (rules != null && rules.Rules.IsNotEmpty())
            {
                foreach (var validation in rules.Rules)
                {
                    ActionsExtensions.SafeInvoke(() => { ExecuteRule(validation, fileDiff, registryDiff, listOfValidations); });
                }
                // The paths are hidden only now, so that MatchKeyOnce and MatchOnlyIfMultipleKeys
                // find the paths of the earlier findings without a Pro licence too.
                if (!ProLicenseFeatureController.IsProLicense)
                {
                    listOfValidations.ForEach(x => x.Path = ProText);
                }
            }
            return listOfValidations;
        }
 
        /// <summary>
        /// Dispatches on RegexType with the exact, case-sensitive strings "file", "registry",
        /// "shortcutArg" and "shortcutWKDir", and does nothing for any other value. Rule.Path is
        /// always the case-insensitive regex tested against file paths or registry keys.
        /// </summary>
        private void ExecuteRule(MsixValidationRule rule, IEnumerable<string> fileDiff, IEnumerable<RegistryImportItem> registryDiff, List<MsixValidationResult> listOfValidations)
        {
            var currentRegEx = new Regex(rule.Path, RegexOptions.IgnoreCase);

            if (rule.RegexType == "file")
            {
                var validationResults = fileDiff.AsEnumerable().Where(x => currentRegEx.IsMatch(x)).ToList();

                if (rule.MatchOnlyDir)
                {
                    // File.GetAttributes reads the live file system, so diff paths must still
                    // exist on disk for these filters.
                    validationResults = validationResults.Where(x => File.GetAttributes(x).HasFlag(FileAttributes.Directory)).ToList();
                }
                if (rule.MatchOnlyFile)
                {
                    validationResults = validationResults.Where(x => !File.GetAttributes(x).HasFlag(FileAttributes.Directory)).ToList();
                }
  
                if (validationResults.IsNotEmpty())
                {
                    foreach (var filePath in validationResults)
                    {
                        var msixValidationResult = new MsixValidationResult();
                        msixValidationResult.Type = rule.Type;
                        msixValidationResult.Description = rule.Description;
                        msixValidationResult.Path = filePath;
                        msixValidationResult.Url = rule.Url;
                        listOfValidations.Add(msixValidationResult);
                    }
                }
            }
            else if (rule.RegexType == "registry")
            {
                // Default registry match on key alone, which any of the following Name/Value
                // branches replaces with a stricter query.
                var validationResults = registryDiff.AsEnumerable().Where(x => currentRegEx.IsMatch(x.Key)).ToList();

                // With both patterns set, an entry needs a non-empty name and value and must match
                // the key, name and value patterns. The value is converted with SafeToString
                // before matching.
                if (rule.Name.IsNotEmpty() && rule.Value.IsNotEmpty())
                {
                    var nameRegEx = new Regex(rule.Name, RegexOptions.IgnoreCase);
                    var valueRegEx = new Regex(rule.Value, RegexOptions.IgnoreCase);
                    validationResults = registryDiff.AsEnumerable().Where(x => x.Value.IsNotEmpty()).Where(x => x.Name.IsNotEmpty()).Where(x => currentRegEx.IsMatch(x.Key)).Where(x => nameRegEx.IsMatch(x.Name)).Where(x => valueRegEx.IsMatch(x.Value.SafeToString())).ToList();
                }
                else if (rule.Name.IsNotEmpty())
                {
                    var nameRegEx = new Regex(rule.Name, RegexOptions.IgnoreCase);
                    validationResults = registryDiff.AsEnumerable().Where(x => x.Name.IsNotEmpty()).Where(x => currentRegEx.IsMatch(x.Key)).Where(x => nameRegEx.IsMatch(x.Name)).ToList();
                }
                else if (rule.Value.IsNotEmpty())
                {
                    var valueRegEx = new Regex(rule.Value, RegexOptions.IgnoreCase);
                    validationResults = registryDiff.AsEnumerable().Where(x => x.Value.IsNotEmpty()).Where(x => currentRegEx.IsMatch(x.Key)).Where(x => valueRegEx.IsMatch(x.Value.SafeToString())).ToList();
                }

                if (validationResults.IsNotEmpty())
                {
                    foreach (var registryValidation in validationResults)
                    {
                        var msixValidationResult = new MsixValidationResult();
                        var path = registryValidation.Key;
                        // DisplayRegistryName wins over DisplayRegistryNameAndValue when both are
                        // set. Example paths are "HKLM\Software\X|Name" or
                        // "HKLM\Software\X|Name:Value", and the key alone is used when name or
                        // value is empty.
                        if (rule.DisplayRegistryName)
                        {
                            if (registryValidation.Name.IsNotEmpty()) path = path + "|" + registryValidation.Name;
                        }
                        else if (rule.DisplayRegistryNameAndValue)
                        {
                            if (registryValidation.Name.IsNotEmpty() && registryValidation.Value.IsNotEmpty()) path = path + $"|{registryValidation.Name}:{registryValidation.Value}";
                        }

                        msixValidationResult.Type = rule.Type;
                        msixValidationResult.Description = rule.Description;
                        msixValidationResult.Path = path;
                        msixValidationResult.Url = rule.Url;
                        if (rule.MatchKeyOnce)
                        {
                            // Checks earlier findings from any rule for a Path equal to the bare
                            // key. The display suffix above makes this finding's own Path differ
                            // from the key.
                            if (listOfValidations.Where(x => registryValidation.Key.Equals(x.Path)).FirstOrDefault().IsEmpty())
                            {
                                listOfValidations.Add(msixValidationResult);
                            }
                        }
                        else if (rule.MatchOnlyIfMultipleKeys)
                        {
                            //MatchOnlyIfMultipleKeys
                            var progID = Regex.Replace(registryValidation.Key, @"\\shell\\[^\\]+\\Command", String.Empty, RegexOptions.IgnoreCase);
                            // Reports only when more than one distinct matched key lies under the
                            // parent, e.g. both open and edit commands. StartsWith here is
                            // case-sensitive, unlike the regexes.
                            if(validationResults.Where(x => x.Key.StartsWith(progID)).Select(x => x.Key).Distinct().Count() > 1)
                            {
                                // One finding per parent key. Further matches under the same
                                // parent find the earlier Path and are skipped.
                                if(listOfValidations.Where(x => x.Path.Equals(progID)).FirstOrDefault().IsEmpty())
                                {
                                    msixValidationResult.Path = progID;
                                    listOfValidations.Add(msixValidationResult);
                                }
                            }
                        }
                        else
                        {
                            listOfValidations.Add(msixValidationResult);
                        }                        
                    }
                }
            }
            else if (rule.RegexType == "shortcutArg")
            {
                var validationResults = fileDiff.AsEnumerable().Where(x => currentRegEx.IsMatch(x)).ToList();
                if (validationResults.IsNotEmpty())
                {
                    foreach (var shortcutPath in validationResults)
                    {
                        // Two sources are tried for each shortcut: the advertised MSI target and
                        // the Windows Script Host shortcut object.
                        var shortcutTarget = MsiDatabaseUtils.GetAdvertisedShortcutTarget(shortcutPath);
                        var shortcutTargetFile = GetShortcutTargetFile(shortcutPath);
                        // A shortcut with neither an advertised target nor a WSH target path is
                        // skipped.
                        if (shortcutTarget.IsEmpty() && (shortcutTargetFile == null || shortcutTargetFile.TargetPath.IsEmpty()))
                        {
                            continue;
                        }
                        else if (shortcutTargetFile != null && shortcutTargetFile.Arguments.IsNotEmpty())
                        {
                            var target = shortcutTarget.IsNotEmpty() ? shortcutTarget : shortcutTargetFile.TargetPath;
                            var msixValidationResult = new MsixValidationResult()
                            {
                                Type = rule.Type,
                                Description = rule.Description + " Target:\"" + target + "\" Arguments: \"" + shortcutTargetFile.Arguments + "\"",
                                Path = shortcutPath,
                                Url = rule.Url
                            };
                            listOfValidations.Add(msixValidationResult);
                        }
                    }
                }
            }
            else if (rule.RegexType == "shortcutWKDir")
            {
                var validationResults = fileDiff.AsEnumerable().Where(x => currentRegEx.IsMatch(x)).ToList();
                if (validationResults.IsNotEmpty())
                {
                    foreach (var shortcutPath in validationResults)
                    {
                        var shortcutTarget = MsiDatabaseUtils.GetAdvertisedShortcutTarget(shortcutPath);
                        var shortcutTargetFile = GetShortcutTargetFile(shortcutPath);
                        if (shortcutTarget.IsEmpty() && (shortcutTargetFile == null || shortcutTargetFile.TargetPath.IsEmpty()))
                        {
                            continue;
                        }
                        else if (shortcutTargetFile != null && shortcutTargetFile.WorkingDirectory.IsNotEmpty())
                        {
                            var msixValidationResult = new MsixValidationResult()
                            {
                                Type = rule.Type,
                                Description = rule.Description + " Working Directory:\"" + shortcutTargetFile.WorkingDirectory + "\"",
                                Path = shortcutPath,
                                Url = rule.Url
                            };
                            listOfValidations.Add(msixValidationResult);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// LoadRules treats a null return as unreadable rules, whether the input was missing,
        /// failed verification or was not valid JSON.
        /// </summary>
        private MsixValidationRules ReadRules(string rulesFromConfig)
        {
            return ActionsExtensions.SafeInvoke(() => JsonSerializer.Deserialize<MsixValidationRules>(ExtractAsJson(rulesFromConfig)));
        }

        /// <summary>
        /// CreateShortcut opens the .lnk at the given path through the WshShell COM object. Callers
        /// check for a null result.
        /// </summary>
        private IWshShortcut GetShortcutTargetFile(string shortcutPath)
        {
            return ActionsExtensions.SafeInvoke(() =>
            {
                var shell = new WshShell();
                return (IWshShortcut)shell.CreateShortcut(shortcutPath);
            });
        }

        /// <summary>
        /// Verifies the signed content against the embedded certificate resource, then turns the
        /// verified content back into JSON text using the same resource.
        /// </summary>
        private string ExtractAsJson(string rules)
        {
            var verifiedFile = MpSingedXml.Verify<string>(rules, Properties.Resources.SelraTixCert);
            return SimpleStringObfuscator.Deobfuscate(verifiedFile, Properties.Resources.SelraTixCert);
        }

        /// <summary>
        /// Returns the response body or null. Surrounding double quotes are trimmed, so a JSON
        /// string body "1.4" becomes 1.4, ready for Version.Parse.
        /// </summary>
        public async Task<string> GetApiResult(string api)
        {
            return (await ActionsExtensions.SafeInvokeAsync(async () =>
            {
                using (var client = new HttpClient())
                {
                    // Adds TLS 1.1 and 1.2 to the process-wide ServicePointManager protocols
                    // before the request is sent.
                    ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    var response = await client.GetAsync(api).ConfigureAwait(false);
                    if (response.IsSuccessStatusCode)
                    {
                        return (await response.Content.ReadAsStringAsync().ConfigureAwait(false)).Trim('"');
                    }
                }
                return null;
            }).ConfigureAwait(false));
        }
    }

    /// <summary>
    /// One rule as deserialized from the rules JSON. Name and Value are regexes used only by
    /// "registry" rules, and the Match and Display flags change how matches are filtered or shown.
    /// </summary>
    public class MsixValidationRule
    {
        public string Type { get; set; }
        public string Description { get; set; }
        public string Path { get; set; }
        public string RegexType { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public bool MatchKeyOnce { get; set; }
        public bool MatchOnlyFile { get; set; }
        public bool MatchOnlyDir { get; set; }
        public bool MatchOnlyIfMultipleKeys { get; set; }

        public string Url { get; set; }

        public bool DisplayRegistryName { get; set; }
        public bool DisplayRegistryNameAndValue { get; set; }
    }

    /// <summary>
    /// Used both as the parsed rules document with Version, and as the LoadRules result, where
    /// Error carries fallback or failure messages.
    /// </summary>
    public class MsixValidationRules
    {
        public List<MsixValidationRule> Rules { get; set; }

        public string Version { get; set; }

        public string Error { get; set; }
            
    }

    public class MsixValidationResult
    {
        public string Type { get; set; }
        public string Description { get; set; }
        public string Path { get; set; }

        public string Url { get; set; }
    }
}
