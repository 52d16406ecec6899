/*
 * Loads a list of file-system exclusion rules from XML, using a user path from
 * MrpFilesAndDirectories and a default file beside the executable. Init fills each rule's
 * ExpandedPath by expanding environment variables in Path. It then exposes all rules as Exclusions
 * and the ExcludeAtCapture-flagged ones as a separate list. The constructor, Add, ReloadFromSource
 * and ReplaceExclusions each call Init after changing the list. IsExcluded and IsExcludedAtCapture
 * test a path against every rule in the matching list and succeed on the first hit.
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
    public class FileSystemExclusionConfig : AbstractConfig<FileSystemExclusionsXml, string>
    {
        public static readonly string DefaultAppPath;
        public static readonly string DefaultUserPath;

        static FileSystemExclusionConfig()
        {
            DefaultAppPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Exclusions", "FileSystemExclusions.xml");
            DefaultUserPath = Path.Combine("%AppData%", "SelraTix", "Exclusions", "FileSystemExclusions.xml");
        }

        public FileSystemExclusionConfig()
            : base
            (
                 DependencyManager
                     .Find<MrpFilesAndDirectories>()
                     .FileExclusionsPath.ExpandEnvVars(),
                 DefaultAppPath.ExpandEnvVars(),
                 new OnDiskXmlSerializer<FileSystemExclusionsXml>())
        {
            Init();
        }

        public IReadOnlyCollection<FileSystemExclusion> Exclusions { get; private set; }
        public IReadOnlyCollection<FileSystemExclusion> ExcludeAtCapture { get; private set; }

        public void Add(FileSystemExclusion exclusion)
        {
            // Init runs before Save so the new rule gets its ExpandedPath and appears in
            // ExcludeAtCapture if flagged.
            Config.Exclusions.Add(exclusion);
            Init();
            Save();
        }

        public void Remove(FileSystemExclusion exclusion)
        {
            // Matches on Path with case-sensitive equality and removes only the first such rule.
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

        public void ReplaceExclusions(IEnumerable<FileSystemExclusion> newExclusions)
        {
            // Nothing is written to disk here; only the in-memory list and its views change.
            Config.Exclusions = newExclusions.ToList();
            Init();
        }

        public bool IsExcludedAtCapture(string path, bool isDirectory)
        {
            return ExcludeAtCapture.Any(e => IsExcluded(path, isDirectory, e));
        }

        public bool IsExcluded(string path, bool isDirectory)
        {
            return Exclusions.Any(e => IsExcluded(path, isDirectory, e));
        }

        private bool IsExcluded(string path, bool isDirectory, FileSystemExclusion exclusion)
        {
            // Rules limited to empty folders never apply to files.
            if (!isDirectory && exclusion.ExcludeOnlyIfEmpty)
                return false;

            bool match = false;

            if (isDirectory && exclusion.ExcludeOnlyIfEmpty)
            {
                // Regex rules use Regex.Matches without options, so they are case-sensitive and
                // may match anywhere in the path. Other rules here need the whole path to equal
                // ExpandedPath, ignoring case.
                if (exclusion.IsRegex && Regex.Matches(path, exclusion.ExpandedPath).Count > 0)
                    match = true;
                else if (path.Equals(exclusion.ExpandedPath, StringComparison.OrdinalIgnoreCase))
                    match = true;
                // A matching directory is excluded only when it has no entries; an unreadable one
                // counts as not empty.
                if (match && !IsDirectoryEmpty(path))
                    match = false;
            }
            else if (exclusion.IsRegex && Regex.Matches(path, exclusion.ExpandedPath).Count > 0)
                match = true;
            else if (path.StartsWith(exclusion.ExpandedPath, StringComparison.OrdinalIgnoreCase))
                match = true;
            else if (exclusion.ExpandedPath.Contains("*"))
                match = Regex.Matches(path.ToLower(), "^" + Regex.Escape(exclusion.ExpandedPath.ToLower()).Replace(@"\*", ".*").Replace(@"\?", ".") + "$").Count > 0;

            return match;
        }

        private void Init()
        {
            Config.Exclusions.ForEach(exc => exc.ExpandedPath = exc.Path?.ExpandEnvVars());
            // AsReadOnly wraps the live list, while ExcludeAtCapture below is a copied snapshot.
            Exclusions = Config.Exclusions.AsReadOnly();
            this.ExcludeAtCapture = this.Exclusions.Where(e => e.ExcludeAtCapture).ToList().AsReadOnly();
        }

        private bool IsDirectoryEmpty(string path)
        {
            try
            {
                // Any stops at the first entry found, so large folders are not fully enumerated.
                return !Directory.EnumerateFileSystemEntries(path).Any();
            }
            catch { }
            return false;
        }
    }

    [XmlRoot("Exclusions")]
    public class FileSystemExclusionsXml : IConfigRoot
    {
        public FileSystemExclusionsXml()
        {
        }

        /// <summary>
        /// Each Exclusion element sits directly under the root, with no wrapping collection
        /// element.
        /// </summary>
        [XmlElement("Exclusion")]
        public List<FileSystemExclusion> Exclusions { get; set; }
    }

    [XmlType("Exclusion")]
    public class FileSystemExclusion
    {
        public FileSystemExclusion()
        {
        }

        [XmlAttribute("Path")]
        public string Path { get; set; }

        [XmlAttribute("IsRegex")]
        public bool IsRegex { get; set; }

        [XmlAttribute("ExcludeAtCapture")]
        public bool ExcludeAtCapture { get; set; }

        [XmlAttribute("ExcludeOnlyIfEmpty")]
        public bool ExcludeOnlyIfEmpty { get; set; }

        /// <summary>
        /// Computed by Init from Path and never serialized.
        /// </summary>
        [XmlIgnore]
        public string ExpandedPath { get; set; }
    }
}
