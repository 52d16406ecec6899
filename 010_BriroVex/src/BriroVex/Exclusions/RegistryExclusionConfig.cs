/*
 * Loads registry exclusion rules from XML, using a user path from MrpFilesAndDirectories and a
 * default file beside the executable. Init expands environment variables in each Path into
 * ExpandedPath. It publishes the full list as Exclusions, and as ExcludeAtCapture the flagged
 * rules that do not sit under four uninstall and installer registry roots. A rule can target a
 * whole key or one value Name under it. Callers pass matchName to say whether value names take
 * part in the test.
 */
using SelraTix.Commons;
using SelraTix.Commons.Config;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

using StringComparison = System.StringComparison;

namespace BriroVex.Exclusions
{
    [XmlRoot("Exclusions")]
    public class RegistryExclusionsXml : IConfigRoot
    {
        public RegistryExclusionsXml()
        {
        }

        [XmlElement("Exclusion")]
        public List<RegistryExclusion> Exclusions { get; set; }
    }

    public class RegistryExclusionConfig : AbstractConfig<RegistryExclusionsXml, string>
    {
        public static readonly string DefaultAppPath;
        public static readonly string DefaultUserPath;

        static RegistryExclusionConfig()
        {
            DefaultAppPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Exclusions", "RegistryExclusions.xml");
            DefaultUserPath = Path.Combine("%AppData%", "SelraTix", "Exclusions", "RegistryExclusions.xml");
        }

        public RegistryExclusionConfig()
            : base(
                DependencyManager
                    .Find<MrpFilesAndDirectories>()
                    .RegistryExclusionsPath
                    .ExpandEnvVars(),
                DefaultAppPath.ExpandEnvVars(),
                new OnDiskXmlSerializer<RegistryExclusionsXml>())
        {
            Init();
        }

        /// <summary>
        /// Assigned the configuration's own list in Init, not a copy or wrapper.
        /// </summary>
        public IReadOnlyCollection<RegistryExclusion> Exclusions { get; private set; }
        public IReadOnlyCollection<RegistryExclusion> ExcludeAtCapture { get; private set; }

        public void Add(RegistryExclusion exclusion)
        {
            // Init runs before Save so the new rule is expanded and, if flagged, included in
            // ExcludeAtCapture.
            Config.Exclusions.Add(exclusion);
            Init();
            Save();
        }

        public void Remove(RegistryExclusion exclusion)
        {
            // Compares Path case-sensitively and removes only the first matching rule.
            var existingExclusion = Config.Exclusions.Where(exc => exc.Path != null && exc.Path.Equals(exclusion.Path)).FirstOrDefault();
            if (existingExclusion != null)
            {
                Config.Exclusions.Remove(existingExclusion);
                Save();
            }
        }

        public override void ReloadFromSource()
        {
            base.ReloadFromSource();
            Init();
        }

        public void ReplaceExclusions(IEnumerable<RegistryExclusion> newExclusions)
        {
            // Only the in-memory list changes here; nothing is saved.
            Config.Exclusions = newExclusions.ToList();
            Init();
        }

        public bool IsExcludedAtCapture(string path, string name, bool matchName)
        {
            return ExcludeAtCapture.Any(e => IsExcluded(path, name, e, matchName));
        }

        public bool IsExcluded(string path, string name, bool matchName)
        {
            return Exclusions.Any(e => IsExcluded(path, name, e, matchName));
        }

        private bool IsExcluded(string path, string name, RegistryExclusion exclusion, bool matchName)
        {
            // Without name matching, rules that name a specific value are skipped, so only
            // whole-key rules can apply.
            if (!matchName && exclusion.Name != null)
                return false;
            var pathMatch = false;
            // Regex rules run without options, so they are case-sensitive and can match anywhere
            // in the key path.
            if (exclusion.IsRegex && Regex.Matches(path, exclusion.ExpandedPath).Count > 0)
                pathMatch = true;
            else
            {
                var expandedPath = exclusion.ExpandedPath;
                // A trailing * goes through RemoveLast before the prefix test. Without one,
                // HKEY_CURRENT_USER\Software\Foo matches hkey_current_user\software\foo\bar, since
                // case is ignored.
                if (expandedPath.EndsWith("*"))
                    expandedPath = expandedPath.RemoveLast();
                pathMatch = path.StartsWith(expandedPath, StringComparison.OrdinalIgnoreCase);
            }

            // Passes when names are not being matched or the rule has no Name. Otherwise the names
            // must be equal case-sensitively, with a null name treated as empty, so a rule with
            // Name "" matches a null name.
            var nameMatch = !matchName || exclusion.Name == null ? true : exclusion.Name.Equals(name ?? string.Empty);

            return pathMatch && nameMatch;
        }

        private void Init()
        {
            Config.Exclusions.ForEach(exc => exc.ExpandedPath = exc.Path?.ExpandEnvVars());
            Exclusions = Config.Exclusions;
            // Rules under the uninstall and installer keys are left out of capture even when
            // flagged, so those keys are still captured. They still count in Exclusions. Rules
            // with a null Path pass these filters.
            this.ExcludeAtCapture = this.Exclusions.Where(e => e.ExcludeAtCapture)
                .Where(e => e.Path == null || !e.Path.StartsWith(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall", StringComparison.OrdinalIgnoreCase))
                .Where(e => e.Path == null || !e.Path.StartsWith(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", StringComparison.OrdinalIgnoreCase))
                .Where(e => e.Path == null || !e.Path.StartsWith(@"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\Installer", StringComparison.OrdinalIgnoreCase))
                .Where(e => e.Path == null || !e.Path.StartsWith(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", StringComparison.OrdinalIgnoreCase))
                .ToList()
                .AsReadOnly();
        }
    }

    [XmlType("Exclusion")]
    public class RegistryExclusion
    {
        public RegistryExclusion()
        {
        }

        [XmlAttribute("Path")]
        public string Path { get; set; }

        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("IsRegex")]
        public bool IsRegex { get; set; }

        [XmlAttribute("ExcludeAtCapture")]
        public bool ExcludeAtCapture { get; set; }

        /// <summary>
        /// Filled by Init from Path and not written to the XML.
        /// </summary>
        [XmlIgnore]
        public string ExpandedPath { get; set; }
    }
}
