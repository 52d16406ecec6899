/*
 * Exercises MrpAppSettingsConfig and SettingsViewModel against the user settings file under the
 * temp %AppData% that BriroVexEnv sets. The first test seeds that file with an old template path
 * and checks that loading moves it once and that saved values reload over the defaults. The second
 * test edits another exclusion file through the settings window. Its finally block registers fresh
 * config factories and restores the user file, so later tests start from what was there before.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using BriroVex.Config;
using BriroVex.Exclusions;
using BriroVex.ViewModels;
using SelraTix.Commons;
using SelraTix.Database;
using Xunit;

namespace Tests.BriroVex
{
    [Collection("BriroVex")]
    public class SettingsTests
    {
        [Fact]
        public void SettingsMoveAnOldTemplatePathOnceAndAreSavedAndReloadedOverTheDefaults()
        {
            // The saved TemplatePath is the default application template path.
            var userFile = Path.Combine(BriroVexEnv.Dir, "AppData", "SelraTix", "mrp.config");
            Directory.CreateDirectory(Path.GetDirectoryName(userFile));
            var oldTemplatePath = new MrpAppSettingsConfig().AppTemplatePath;
            using (var stream = File.Create(userFile))
            {
                new DataContractSerializer(typeof(Dictionary<string, object>)).WriteObject(stream, new Dictionary<string, object> { { "TemplatePath", oldTemplatePath } });
            }

            var settings = new MrpAppSettingsConfig();
            // Loading replaces that saved path with the per-user templates folder and sets
            // TemplatePathBCTFixed. Setting the old path back and reloading shows that it then
            // stays.
            Assert.Equal((Path.Combine("%AppData%", "SelraTix", "Templates"), true), (settings.UserTemplatePath, settings.TemplatePathBCTFixed));
            // None of these values was saved, so all come from the defaults.
            Assert.Equal((@"C:\MRP\Snapshots", CompressionLevel.Minimal, CabBuildMethod.BuildCabsInside, 300), (settings.SnapshotDir, settings.DefaultCompressionLevel, settings.DefaultBuildMethod, settings.DefaultInnerCabSize));
            settings.UserTemplatePath = oldTemplatePath;
            settings.DefaultBuildMethod = CabBuildMethod.NonCompressed;
            settings.DefaultOuterCabSize = 500;
            settings.WindowTop = 12.5;
            settings.Save();

            var reloaded = new MrpAppSettingsConfig();
            // WindowLeft was never set, so it reloads as null, while WindowTop keeps its fraction.
            Assert.Equal((oldTemplatePath, CabBuildMethod.NonCompressed, 500, 12.5, (double?)null), (reloaded.UserTemplatePath, reloaded.DefaultBuildMethod, reloaded.DefaultOuterCabSize, reloaded.WindowTop, reloaded.WindowLeft));
        }

        /// <summary>
        /// The settings window on another exclusion file: a row edited there and saved is written to
        /// it and used; cancelled, the app keeps the exclusions of the file its settings name.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AnotherExclusionFileIsSavedWithItsEditsOrLeftWhenCancelled(bool save)
        {
            var userFile = Path.Combine(BriroVexEnv.Dir, "AppData", "SelraTix", "mrp.config");
            // The user file is read before anything saves. The finally block can then put it back,
            // or delete it when there was none.
            var userSettings = File.Exists(userFile) ? File.ReadAllBytes(userFile) : null;
            var settings = new MrpAppSettingsConfig();
            var files = new FileSystemExclusionConfig();
            // The factories return these same instances, so the window works on the objects the
            // asserts read.
            DependencyManager.Register(() => settings);
            DependencyManager.Register(() => files);
            var own = files.Exclusions.Select(e => e.Path).ToList();
            // The theory value is part of the file name, so the two cases write different files.
            var other = Path.Combine(BriroVexEnv.Dir, "other" + save + ".xml");
            var source = new FileSystemExclusionConfig();
            source.ReplaceExclusions(new[] { new FileSystemExclusion { Path = @"C:\Other" } });
            source.Save(other);
            try
            {
                var window = new SettingsViewModel();
                window.FileSystemExclusionsPath = other;
                window.FileSystemExclusions.Single().Path = @"C:\Edited";
                (save ? window.SaveCommand : window.CancelCommand).Execute(null);
                // OnWindowClosing runs after Save or Cancel, in the order a closing window would
                // call them.
                window.OnWindowClosing();

                // After Save, the app's exclusions are the edited file's row. After Cancel, they
                // are the rows read at the start.
                Assert.Equal(save ? new List<string> { @"C:\Edited" } : own, files.Exclusions.Select(e => e.Path));
                source.ReloadFromSource(other);
                Assert.Equal(save ? @"C:\Edited" : @"C:\Other", source.Exclusions.Single().Path);
            }
            finally
            {
                // New factories replace the ones that return this test's instances.
                DependencyManager.Register(() => new MrpAppSettingsConfig());
                DependencyManager.Register(() => new FileSystemExclusionConfig());
                if (userSettings == null) File.Delete(userFile); else File.WriteAllBytes(userFile, userSettings);
            }
        }
    }
}
