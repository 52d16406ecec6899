/*
 * Tests the file and registry exclusion configs and the trees that CapturedFileTreeBuilder and
 * CapturedRegistryTreeBuilder build from a diff and those rules. Rule lists are set in memory
 * through ReplaceExclusions. The emptiness rules and the file tree need real folders, which are
 * made under BriroVexEnv's temp folder and named in Windows form. The diffs come from two
 * snapshots built with the SnapshotDiffTests helpers, so each tree rests on a real collector
 * result.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BriroVex.Exclusions;
using BriroVex.Models;
using BriroVex.Services;
using Microsoft.Win32;
using Xunit;
using static Tests.BriroVex.SnapshotDiffTests;

namespace Tests.BriroVex
{
    [Collection("BriroVex")]
    public class TreeAndExclusionTests
    {
        private const string Rng = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Cryptography\RNG";
        private const string Vendor = @"HKEY_LOCAL_MACHINE\SOFTWARE\Vendor";
        private const string UserApp = @"HKEY_CURRENT_USER\Software\Vendor\App";

        /// <summary>
        /// Reading BriroVexEnv.Dir runs its static constructor before any test here. That sets
        /// %AppData% and creates the temp folder.
        /// </summary>
        public TreeAndExclusionTests()
        {
            Assert.True(Directory.Exists(BriroVexEnv.Dir));
        }

        private static FileSystemExclusionConfig FileExclusions(params FileSystemExclusion[] exclusions)
        {
            var config = new FileSystemExclusionConfig();
            config.ReplaceExclusions(exclusions);
            return config;
        }

        private static RegistryExclusionConfig RegistryExclusions(params RegistryExclusion[] exclusions)
        {
            var config = new RegistryExclusionConfig();
            config.ReplaceExclusions(exclusions);
            return config;
        }

        /// <summary>
        /// Makes the folder under the temp folder, with one file when withContent is set. It
        /// returns the Windows-form path for an ExcludeOnlyIfEmpty rule.
        /// </summary>
        private static string Dir(string name, bool withContent)
        {
            Directory.CreateDirectory(Path.Combine(BriroVexEnv.Dir, name));
            if (withContent) System.IO.File.WriteAllText(Path.Combine(BriroVexEnv.Dir, name, "f.txt"), "f");
            return BriroVexEnv.Win(name);
        }

        /// <summary>
        /// The cases, in order: a prefix rule matches the lower-case Temp path and excludes it at
        /// capture; the regex matches Thumbs.db but not at capture; the wildcard matches the
        /// NTUSER.DAT log despite its case. The empty folder matches only as a directory, the
        /// folder holding a file does not match, and an unrelated path matches nothing.
        /// </summary>
        [Theory]
        [InlineData(@"c:\windows\TEMP\x.txt", false, true, true)]
        [InlineData(@"C:\Data\Thumbs.db", false, true, false)]
        [InlineData(@"C:\Users\bob\ntuser.dat.LOG1", false, true, true)]
        [InlineData("empty", true, true, false)]
        [InlineData("full", true, false, false)]
        [InlineData("empty", false, false, false)]
        [InlineData(@"C:\Windows\System32\app.dll", false, false, false)]
        public void FileExclusionsMatchByPrefixPatternRegexAndEmptiness(string path, bool isDirectory, bool excluded, bool atCapture)
        {
            var config = FileExclusions(
                new FileSystemExclusion { Path = @"C:\Windows\Temp", ExcludeAtCapture = true },
                new FileSystemExclusion { Path = @"\\Thumbs\.db$", IsRegex = true },
                new FileSystemExclusion { Path = @"C:\Users\*\NTUSER.DAT*", ExcludeAtCapture = true },
                new FileSystemExclusion { Path = Dir("empty", false), ExcludeOnlyIfEmpty = true },
                new FileSystemExclusion { Path = Dir("full", true), ExcludeOnlyIfEmpty = true });
            // Bare names are folders made by Dir and become their Windows-form temp paths.
            path = path.Contains(":") ? path : BriroVexEnv.Win(path);

            // IsExcludedAtCapture is expected to hold only for rules flagged ExcludeAtCapture.
            Assert.Equal((excluded, atCapture), (config.IsExcluded(path, isDirectory), config.IsExcludedAtCapture(path, isDirectory)));
        }

        /// <summary>
        /// The cases: a key below an excluded key; a trailing * on Vendor, which also matches
        /// VendorX; and a rule naming the Seed value, which matches only when matchName is set and
        /// the name agrees. Then a regex on MuiCache at the key's end, and an Uninstall key that
        /// its rule excludes but that capture still keeps.
        /// </summary>
        [Theory]
        [InlineData(@"HKEY_LOCAL_MACHINE\SYSTEM\Setup", null, false, true, true)]
        [InlineData(@"HKEY_CURRENT_USER\Software\VendorX\App", "v", true, true, false)]
        [InlineData(Rng, "Seed", true, true, true)]
        [InlineData(Rng, "Other", true, false, false)]
        [InlineData(Rng, null, false, false, false)]
        [InlineData(@"HKEY_CURRENT_USER\Software\Classes\Local Settings\MuiCache", null, false, true, false)]
        [InlineData(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\App", null, false, true, false)]
        public void RegistryExclusionsMatchKeysValueNamesAndRegexButAlwaysCaptureUninstallKeys(string key, string name, bool matchName, bool excluded, bool atCapture)
        {
            var config = RegistryExclusions(
                new RegistryExclusion { Path = @"HKEY_LOCAL_MACHINE\SYSTEM", ExcludeAtCapture = true },
                new RegistryExclusion { Path = @"HKEY_CURRENT_USER\Software\Vendor*" },
                new RegistryExclusion { Path = Rng, Name = "Seed", ExcludeAtCapture = true },
                new RegistryExclusion { Path = @"\\MuiCache$", IsRegex = true },
                new RegistryExclusion { Path = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", ExcludeAtCapture = true });

            Assert.Equal((excluded, atCapture), (config.IsExcluded(key, name, matchName), config.IsExcludedAtCapture(key, name, matchName)));
        }

        [Fact]
        public void AnAddedExclusionMatchesAtOnce()
        {
            // Each config is saved to its own file before Add, so the new rule goes into a config
            // that already has a file.
            var files = FileExclusions();
            files.Save(Path.Combine(BriroVexEnv.Dir, "added-files.xml"));
            files.Add(new FileSystemExclusion { Path = @"C:\App\cache" });
            var registry = RegistryExclusions();
            registry.Save(Path.Combine(BriroVexEnv.Dir, "added-registry.xml"));
            registry.Add(new RegistryExclusion { Path = Vendor });

            Assert.Equal((true, false), (files.IsExcluded(@"C:\App\cache\c.tmp", false), files.IsExcluded(@"C:\App\a.exe", false)));
            // The user-hive key is not below the added machine key and stays included.
            Assert.Equal((true, false), (registry.IsExcluded(Vendor + @"\App", "v", true), registry.IsExcluded(UserApp, "v", true)));
        }

        [Theory]
        [InlineData(false, @"App\bin\app.exe|App\data\d.txt")]
        [InlineData(true, "")]
        public void FileTreeOfTwoSnapshotsHoldsTheNewFilesLeftByTheExclusions(bool excludeRoot, string expected)
        {
            // The files exist on disk because the ExcludeOnlyIfEmpty rules look at folder
            // contents. gone.txt is in the second snapshot but has no file, and it is not expected
            // in the tree.
            foreach (var file in new[] { "App/old.txt", "App/bin/app.exe", "App/bin/app.log", "App/cache/c.tmp", "App/data/d.txt" })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(BriroVexEnv.Dir, "fs", file)));
                System.IO.File.WriteAllText(Path.Combine(BriroVexEnv.Dir, "fs", file), file);
            }
            Directory.CreateDirectory(Path.Combine(BriroVexEnv.Dir, "fs", "App", "empty"));
            var fs = BriroVexEnv.Win("fs");
            // root is the first segment of the Windows-form path, such as \tmp in \tmp\bv-...\fs,
            // cut at the first backslash after position 0.
            var root = fs.Substring(0, fs.IndexOf('\\', 1));
            // old.txt keeps day 1, and fs and App existed before, so the diff holds the four new
            // folders and the day-2 files.
            var diff = new FileDiffCollector().GetDiff(
                Snap(File(fs, 1, true), File(fs + @"\App", 1, true), File(fs + @"\App\old.txt", 1)),
                Snap(new[] { "", @"\App", @"\App\bin", @"\App\cache", @"\App\data", @"\App\empty" }.Select(d => File(fs + d, 2, true))
                    .Concat(new[] { @"\App\old.txt" }.Select(f => File(fs + f, 1)))
                    .Concat(new[] { @"\App\bin\app.exe", @"\App\bin\app.log", @"\App\cache\c.tmp", @"\App\data\d.txt", @"\App\gone.txt" }.Select(f => File(fs + f, 2)))
                    .ToArray<object>()));
            // The root regex is anchored on the exact first segment, and excluding it is expected
            // to leave no path below. Otherwise cache and *.log are excluded and empty goes as an
            // empty folder. data holds d.txt and stays.
            var exclusions = excludeRoot
                ? FileExclusions(new FileSystemExclusion { Path = "^" + Regex.Escape(root) + "$", IsRegex = true })
                : FileExclusions(
                    new FileSystemExclusion { Path = fs + @"\App\cache" },
                    new FileSystemExclusion { Path = fs + @"\App\*.log" },
                    new FileSystemExclusion { Path = fs + @"\App\empty", ExcludeOnlyIfEmpty = true },
                    new FileSystemExclusion { Path = fs + @"\App\data", ExcludeOnlyIfEmpty = true });

            var tree = new CapturedFileTreeBuilder().Build(diff, exclusions);

            var paths = tree.IncludedPaths;
            // Paths are cut to the part after fs and its backslash, then joined with bars.
            Assert.Equal(expected, string.Join("|", paths.Select(p => p.TargetPath.Substring(fs.Length + 1)).OrderBy(p => p)));
            // Nothing is relocated, so each source path equals its target path.
            Assert.All(paths, p => Assert.Equal(p.TargetPath, p.SourcePath));
            var rootNode = Assert.Single(tree.Roots);
            // The single root is the first segment of the diff's paths.
            Assert.Equal((root, excludeRoot), (rootNode.TargetPath, rootNode.IsExcluded));
            CapturedDirectory app = null;
            // The walk keeps the node whose path is App; nodes visited later leave it in place.
            rootNode.WalkTreeDownWithAction(node => app = node.TargetPath == fs + @"\App" ? node : app);
            Assert.Equal(new[] { "bin", "cache", "data", "empty" }, app.Children.Select(c => c.DirectoryName));
            // bin and data follow the root's state, while cache and empty are excluded in both
            // cases.
            Assert.Equal(new[] { excludeRoot, true, excludeRoot, true }, app.Children.Select(c => c.IsExcluded));
        }

        [Fact]
        public void RegistryTreeOfTwoSnapshotsHoldsTheNewValuesLeftByTheExclusions()
        {
            // The first snapshot has only Vendor, so every other key and value is new.
            var diff = new RegistryDiffCollector().GetDiff(
                Snap(Reg(Vendor)),
                Snap(Reg(Vendor), Reg(Vendor + @"\App", ("Path", RegistryValueKind.String, @"C:\App"), ("Version", RegistryValueKind.DWord, 1)),
                    Reg(Vendor + @"\App\Cache", ("x", RegistryValueKind.String, "1")),
                    Reg(UserApp, ("Seed", RegistryValueKind.Binary, new byte[] { 1 }), ("Color", RegistryValueKind.String, "red")),
                    Reg(UserApp + @"\MuiCache", ("m", RegistryValueKind.String, "n")),
                    Reg(@"HKEY_CURRENT_CONFIG\Foo", ("a", RegistryValueKind.String, "b"))));
            // One rule excludes a key, one excludes a single value by name, and one excludes by
            // regex.
            var exclusions = RegistryExclusions(
                new RegistryExclusion { Path = Vendor + @"\App\Cache" },
                new RegistryExclusion { Path = UserApp, Name = "Seed" },
                new RegistryExclusion { Path = @"\\MuiCache$", IsRegex = true });

            var tree = new CapturedRegistryTreeBuilder().Build(diff, exclusions);

            // The Cache key, the Seed value and the MuiCache key are dropped. Color and the
            // HKEY_CURRENT_CONFIG value are kept.
            Assert.Equal(new[] { @"HKEY_CURRENT_CONFIG\Foo|a", UserApp + "|Color", Vendor + @"\App|Path", Vendor + @"\App|Version" },
                tree.IncludedRegistries.Select(r => r.Key + "|" + r.Name).OrderBy(k => k));
            // All five hive roots are present, even those with no keys in the diff.
            Assert.Equal(new[] { "HKEY_CLASSES_ROOT", "HKEY_CURRENT_CONFIG", "HKEY_CURRENT_USER", "HKEY_LOCAL_MACHINE", "HKEY_USERS" },
                tree.Roots.Select(r => r.Key).OrderBy(k => k));
            // Walks HKEY_LOCAL_MACHINE, SOFTWARE and Vendor down to App, each having one child.
            var app = tree.Roots.Single(r => r.Key == "HKEY_LOCAL_MACHINE").Children.Single().Children.Single().Children.Single();
            Assert.Equal((Vendor + @"\App", "App", false), (app.TargetPath, app.Name, app.IsExcluded));
            Assert.Equal(new[] { "Path", "Version" }, app.Items.Select(i => i.Name));
            // The excluded Cache key stays in the tree as App's only child, marked excluded.
            Assert.True(app.Children.Single().IsExcluded);
        }

        /// <summary>
        /// A key below one that a rule excludes is excluded with its values.
        /// </summary>
        [Fact]
        public void RegistryTreeExcludesTheKeysBelowAnExcludedKey()
        {
            // The first snapshot is empty, so every key and value is new.
            var diff = new RegistryDiffCollector().GetDiff(
                Snap(),
                Snap(Reg(UserApp + @"\MuiCache\Sub", ("s", RegistryValueKind.String, "t")),
                    Reg(Vendor, ("App", RegistryValueKind.String, "named"))));
            // The regex matches keys ending in MuiCache, so MuiCache\Sub is not matched by it
            // directly.
            var exclusions = RegistryExclusions(new RegistryExclusion { Path = @"\\MuiCache$", IsRegex = true });

            var tree = new CapturedRegistryTreeBuilder().Build(diff, exclusions);

            // Only the Vendor value is left; the value under Sub goes with its excluded parent.
            Assert.Equal(new[] { Vendor + "|App|named" },
                tree.IncludedRegistries.Select(r => r.Key + "|" + r.Name + "|" + r.Value).OrderBy(k => k, StringComparer.Ordinal));
        }
    }
}
