using System.IO;
using System.Threading.Tasks;
using System.Reflection;
using BriroVex.Config;
using BriroVex.Snapshots;
using BriroVex.ViewModels;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Package;
using Tests.BriroVex;
using Xunit;

namespace Tests.BriroVexGui
{
    [Collection("BriroVex")]
    public class WizardAndBuildTests
    {
        public WizardAndBuildTests()
        {
            Assert.NotNull(BriroVexEnv.Dir);
        }

        [Fact]
        public async Task NextAndBackMoveThroughTheStepsOfTheirViewModels()
        {
            var tabs = new TabControlViewModel();
            DependencyManager.Register(() => tabs);

            await tabs.NextCommand.ExecuteAsync();
            await tabs.NextCommand.ExecuteAsync();
            await tabs.NextCommand.ExecuteAsync();
            Assert.Equal(3, tabs.SelectedTabIndex);

            await tabs.BackCommand.ExecuteAsync();
            Assert.Equal(2, tabs.SelectedTabIndex);
        }

        /// <summary>
        /// The build tab recommends x64 on a 64-bit system when an included file comes from
        /// Program Files (or System32), x86 otherwise.
        /// </summary>
        [Theory]
        [InlineData("Program Files", Platform.X64)]
        [InlineData("Data", Platform.X86)]
        public async Task BuildTabRecommendsThePlatformFromTheIncludedFiles(string folder, Platform expected)
        {
            Directory.CreateDirectory(Path.Combine(BriroVexEnv.Dir, folder, "App"));
            File.WriteAllText(Path.Combine(BriroVexEnv.Dir, folder, "App", "app.exe"), "MZ");
            var context = new MrpVmContext
            {
                FirstSnapshot = new Snapshot(),
                SecondSnapshot = SnapshotDiffTests.Snap(SnapshotDiffTests.File(BriroVexEnv.Win(folder, "App", "app.exe"), 2))
            };
            DependencyManager.Register(() => context);

            var build = new BuildMsiViewModel();
            await build.HandleTabItemSelected();

            Assert.Equal(expected, build.SelectedPlatform);
            Assert.Equal("<Product Name>", build.ApplicationInfo.Selected.Name);
        }

        [Theory]
        [InlineData("#Disk", CabBuildMethod.BuildCabsInside, "#Disk.cab")]
        [InlineData("#Disk.cab", CabBuildMethod.BuildCabsOutside, "Disk.cab")]
        [InlineData("Disk", CabBuildMethod.NonCompressed, "")]
        public void CabNameFollowsTheBuildMethod(string defaultCabName, CabBuildMethod method, string expected)
        {
            DependencyManager.Find<MrpAppSettingsConfig>().DefaultCabName = defaultCabName;

            var cabName = typeof(BuildMsiViewModel).GetMethod("CreateCabName", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { method });

            Assert.Equal(expected, cabName);
        }
    }
}
