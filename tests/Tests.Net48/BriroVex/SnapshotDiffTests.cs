/*
 * Tests the file and registry diff collectors and the snapshot file format on snapshots built in
 * memory. Snap, File and Reg are internal helpers that TreeAndExclusionTests also imports. They
 * build a Snapshot from a mix of entries, a FileSnapshot dated by day within one fixed month, and
 * a RegistrySnapshot with typed values. The last test writes a snapshot in the two steps its
 * comment gives and reads it back through the zip.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using BriroVex.Services;
using BriroVex.Snapshots;
using Microsoft.Win32;
using ProtoBuf;
using Xunit;

namespace Tests.BriroVex
{
    [Collection("BriroVex")]
    public class SnapshotDiffTests
    {
        private const string Key = @"HKEY_LOCAL_MACHINE\SOFTWARE\Vendor\App";

        internal static Snapshot Snap(params object[] entries)
        {
            var snapshot = new Snapshot();
            foreach (var entry in entries)
            {
                // Any entry that is not a RegistrySnapshot is cast to FileSnapshot, so any other
                // type throws InvalidCastException.
                if (entry is RegistrySnapshot registry) snapshot.RegistrySnapshots.Add(registry);
                else snapshot.FileSnapshots.Add((FileSnapshot)entry);
            }
            return snapshot;
        }

        internal static FileSnapshot File(string path, int day, bool isDirectory = false)
        {
            // Only the day varies, so a larger day means a later write time. The tests use day 1
            // for before and day 2 for after.
            return new FileSnapshot { FilePath = path, LastWriteTime = new DateTime(2024, 1, day), IsDirectory = isDirectory };
        }

        internal static RegistrySnapshot Reg(string key, params (string Name, RegistryValueKind Kind, object Value)[] values)
        {
            var registry = new RegistrySnapshot { Key = key };
            foreach (var value in values) registry.Values.Add(value.Name, RegistryValue.Create(value.Kind, value.Value));
            return registry;
        }

        [Fact]
        public void FileDiffHasAddedAndChangedFilesAndOnlyNewDirectories()
        {
            var diff = new FileDiffCollector().GetDiff(
                Snap(File(@"C:\App", 1, true), File(@"C:\App\same.txt", 1), File(@"C:\App\changed.txt", 1)),
                Snap(File(@"C:\App", 2, true), File(@"C:\App\same.txt", 1), File(@"C:\App\changed.txt", 2), File(@"C:\App\new.txt", 2), File(@"C:\App\Sub", 2, true)));

            // The App directory only got a newer time and is left out, and so is the unchanged
            // same.txt. The new Sub directory is kept.
            Assert.Equal(new[] { @"C:\App\changed.txt", @"C:\App\new.txt", @"C:\App\Sub" }, diff.Select(f => f.FilePath).OrderBy(p => p));
        }

        [Theory]
        [InlineData(RegistryValueKind.String, "a", "b")]
        [InlineData(RegistryValueKind.ExpandString, "%TEMP%", "%TMP%")]
        [InlineData(RegistryValueKind.DWord, 1, 2)]
        [InlineData(RegistryValueKind.QWord, 1L, 2L)]
        [InlineData(RegistryValueKind.MultiString, new[] { "a", "b" }, new[] { "b", "a" })]
        [InlineData(RegistryValueKind.Binary, new byte[] { 1, 2 }, new byte[] { 1, 3 })]
        public void RegistryDiffHasTheChangedValueOfEachKindWithItsOriginal(RegistryValueKind kind, object before, object after)
        {
            // Arrays get a separate copy, so the unchanged value is equal by content but not by
            // reference. The MultiString case shows that reordering counts as a change.
            var equal = before is Array array ? array.Clone() : before;
            var diff = new RegistryDiffCollector().GetDiff(
                Snap(Reg(Key, ("v", kind, before), ("same", kind, before))),
                Snap(Reg(Key, ("v", kind, after), ("same", kind, equal))));

            var item = Assert.Single(diff);
            // The changed value carries its key, name, kind, new value and old value, and the
            // unchanged "same" value is absent.
            Assert.Equal((Key, "v", kind, after, before), (item.Key, item.Name, item.Type.Kind, item.Value, item.OriginalValue));
        }

        [Fact]
        public void RegistryDiffHasAddedValuesAndNewKeysWithOrWithoutValues()
        {
            var diff = new RegistryDiffCollector().GetDiff(
                Snap(Reg(Key, ("old", RegistryValueKind.String, "x"))),
                Snap(Reg(Key, ("old", RegistryValueKind.String, "x"), ("added", RegistryValueKind.DWord, 5)),
                     Reg(Key + @"\New", ("a", RegistryValueKind.String, "1"), ("b", RegistryValueKind.QWord, 2L)),
                     Reg(Key + @"\Empty")));

            // A new key with no values appears once, with a null name and value and the String
            // kind. Ordinal order puts Key\Empty and Key\New ahead of Key|added, because a
            // backslash sorts before a bar.
            Assert.Equal(
                new[] { (Key + @"\Empty", null, RegistryValueKind.String, null), (Key + @"\New", "a", RegistryValueKind.String, "1"), (Key + @"\New", "b", RegistryValueKind.QWord, (object)2L), (Key, "added", RegistryValueKind.DWord, 5) },
                diff.Select(i => (i.Key, i.Name, i.Type.Kind, i.Value)).OrderBy(i => i.Key + "|" + i.Name, StringComparer.Ordinal));
            // New keys and added values have no original value.
            Assert.All(diff, i => Assert.Null(i.OriginalValue));
        }

        [Fact]
        public void SnapshotWrittenAsTheEngineWritesItOpensWithItsFilesKeysAndValues()
        {
            var snapshot = Snap(File(@"C:\App", 1, true), File(@"C:\App\a.exe", 2),
                Reg(Key, ("s", RegistryValueKind.String, "text"), ("e", RegistryValueKind.ExpandString, "%WINDIR%"), ("d", RegistryValueKind.DWord, 7),
                    ("q", RegistryValueKind.QWord, 8L), ("m", RegistryValueKind.MultiString, new[] { "x", "y" }), ("b", RegistryValueKind.Binary, new byte[] { 9 })));
            var path = Path.Combine(BriroVexEnv.Dir, "written.mrps");

            // SnapshotCapturingEngine.Capture: protobuf into name++.ext, zipped into the path.
            var temp = Path.Combine(BriroVexEnv.Dir, "written++.mrps");
            // Protobuf goes into the ++ temp file, and that file becomes the zip's only entry.
            using (var file = System.IO.File.Create(temp)) Serializer.Serialize(file, snapshot);
            using (var archive = ZipFile.Open(path, ZipArchiveMode.Create)) archive.CreateEntryFromFile(temp, "written++.mrps");

            // Opening (MainWindowViewModel, mrp build): a plain protobuf read, else the zip's first entry.
            Snapshot opened;
            // The zip bytes do not read as a protobuf Snapshot, so a plain read throws
            // ProtoException. That is why opening falls back to the first entry.
            using (var file = System.IO.File.OpenRead(path)) Assert.Throws<ProtoException>(() => Serializer.Deserialize<Snapshot>(file));
            using (var archive = new ZipArchive(System.IO.File.OpenRead(path), ZipArchiveMode.Read))
            using (var entry = archive.Entries[0].Open()) opened = Serializer.Deserialize<Snapshot>(entry);

            Assert.Equal(snapshot.FileSnapshots.Select(f => (f.FilePath, f.IsDirectory, f.LastWriteTime)).OrderBy(f => f.FilePath),
                opened.FileSnapshots.Select(f => (f.FilePath, f.IsDirectory, f.LastWriteTime)).OrderBy(f => f.FilePath));
            var values = Assert.Single(opened.RegistrySnapshots, r => r.Key == Key).Values;
            // Show joins array elements with commas, so MultiString and Binary values compare by
            // content.
            Assert.Equal(snapshot.RegistrySnapshots.Single().Values.OrderBy(v => v.Key).Select(v => (v.Key, v.Value.Type, Show(v.Value.Value))),
                values.OrderBy(v => v.Key).Select(v => (v.Key, v.Value.Type, Show(v.Value.Value))));
        }

        private static object Show(object value)
        {
            return value is Array array ? string.Join(",", array.Cast<object>()) : value;
        }
    }
}
