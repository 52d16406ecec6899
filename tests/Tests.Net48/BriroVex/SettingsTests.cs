using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using BriroVex.Config;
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
            var userFile = Path.Combine(BriroVexEnv.Dir, "AppData", "SelraTix", "mrp.config");
            Directory.CreateDirectory(Path.GetDirectoryName(userFile));
            var oldTemplatePath = new MrpAppSettingsConfig().AppTemplatePath;
            using (var stream = File.Create(userFile))
            {
                new DataContractSerializer(typeof(Dictionary<string, object>)).WriteObject(stream, new Dictionary<string, object> { { "TemplatePath", oldTemplatePath } });
            }

            var settings = new MrpAppSettingsConfig();
            Assert.Equal((Path.Combine("%AppData%", "SelraTix", "Templates"), true), (settings.UserTemplatePath, settings.TemplatePathBCTFixed));
            Assert.Equal((@"C:\MRP\Snapshots", CompressionLevel.Minimal, CabBuildMethod.BuildCabsInside, 300), (settings.SnapshotDir, settings.DefaultCompressionLevel, settings.DefaultBuildMethod, settings.DefaultInnerCabSize));
            settings.UserTemplatePath = oldTemplatePath;
            settings.DefaultBuildMethod = CabBuildMethod.NonCompressed;
            settings.DefaultOuterCabSize = 500;
            settings.WindowTop = 12.5;
            settings.Save();

            var reloaded = new MrpAppSettingsConfig();
            Assert.Equal((oldTemplatePath, CabBuildMethod.NonCompressed, 500, 12.5, (double?)null), (reloaded.UserTemplatePath, reloaded.DefaultBuildMethod, reloaded.DefaultOuterCabSize, reloaded.WindowTop, reloaded.WindowLeft));
        }
    }
}
