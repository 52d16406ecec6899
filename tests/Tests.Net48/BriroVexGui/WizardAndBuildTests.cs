/*
 * Drives BriroVex view models and IconExtractor through objects registered with DependencyManager:
 * tab navigation, the build tab's platform choice and product name, the cab name derived from app
 * settings, and icon groups read as .ico and PNG streams. Each test registers or edits the shared
 * objects it reads before it acts. The BriroVex collection keeps these tests from running
 * alongside other tests in that collection, which share BriroVexEnv.Dir and the DependencyManager
 * registrations.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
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
            // Every test fails at construction when the shared environment folder was not set up,
            // rather than failing later on a null path.
            Assert.NotNull(BriroVexEnv.Dir);
        }

        [Fact]
        public async Task NextAndBackMoveThroughTheStepsOfTheirViewModels()
        {
            var tabs = new TabControlViewModel();
            // Registered before the commands run, so lookups through DependencyManager return this
            // same instance.
            DependencyManager.Register(() => tabs);

            await tabs.NextCommand.ExecuteAsync();
            await tabs.NextCommand.ExecuteAsync();
            await tabs.NextCommand.ExecuteAsync();
            // Starting at index 0, three Next steps land on 3 and one Back returns to 2.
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
            // Only the folder name varies between rows, so it alone decides the platform; the file
            // holds just the two bytes that open a Windows executable.
            Directory.CreateDirectory(Path.Combine(BriroVexEnv.Dir, folder, "App"));
            File.WriteAllText(Path.Combine(BriroVexEnv.Dir, folder, "App", "app.exe"), "MZ");
            var context = new MrpVmContext
            {
                FirstSnapshot = new Snapshot(),
                SecondSnapshot = SnapshotDiffTests.Snap(SnapshotDiffTests.File(BriroVexEnv.Win(folder, "App", "app.exe"), 2))
            };
            // The build view model reads this registered context. The first snapshot is empty and
            // the second holds the single file, given size 2.
            DependencyManager.Register(() => context);

            var build = new BuildMsiViewModel();
            // SelectedPlatform and ApplicationInfo are read only after this await completes.
            await build.HandleTabItemSelected();

            Assert.Equal(expected, build.SelectedPlatform);
            // No product name is supplied by the snapshots, so the expected name is the literal
            // "<Product Name>".
            Assert.Equal("<Product Name>", build.ApplicationInfo.Selected.Name);
        }

        [Theory]
        [InlineData("#Disk", CabBuildMethod.BuildCabsInside, "#Disk.cab")]
        [InlineData("#Disk.cab", CabBuildMethod.BuildCabsOutside, "Disk.cab")]
        [InlineData("Disk", CabBuildMethod.NonCompressed, "")]
        public void CabNameFollowsTheBuildMethod(string defaultCabName, CabBuildMethod method, string expected)
        {
            // Edits the settings object shared through DependencyManager. Per the rows: "#Disk"
            // built inside gives "#Disk.cab", "#Disk.cab" built outside loses its '#' and gives
            // "Disk.cab", and a non-compressed build gives "".
            DependencyManager.Find<MrpAppSettingsConfig>().DefaultCabName = defaultCabName;

            // CreateCabName is private and static, so it is reached by reflection and invoked with
            // a null target.
            var cabName = typeof(BuildMsiViewModel).GetMethod("CreateCabName", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { method });

            Assert.Equal(expected, cabName);
        }

        /// <summary>
        /// Change icon reads the icon groups of a program (here one that the test SDK brings) as
        /// .ico files: the first holds the 256-pixel image; there is no hundredth.
        /// </summary>
        [Fact]
        public void IconGroupsOfAProgramComeOutAsIcoFiles()
        {
            // NUGET_PACKAGES overrides the package cache location; otherwise the default cache
            // under the user profile is used.
            var packages = Environment.GetEnvironmentVariable("NUGET_PACKAGES") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".nuget", "packages");
            var exe = Path.Combine(packages, "microsoft.codecoverage", "18.0.1", "build", "netstandard2.0", "CodeCoverage", "CodeCoverage.exe");

            // The first call reads icon group 0 of the program as an .ico stream, and the second
            // converts that .ico stream into a PNG stream.
            using (var ico = IconExtractor.ExtractIconAsStream(exe, 0))
            using (var png = IconExtractor.ExtractIconAsStream(ico))
            {
                var header = new byte[24];
                png.Read(header, 0, 24);
                // A PNG has an 8-byte signature, then a 4-byte chunk length and the 4-byte IHDR
                // type, then a big-endian width in bytes 16 to 19. Bytes 18 and 19 form its low
                // half, so 0x01 and 0x00 give 256.
                Assert.Equal(256, header[18] << 8 | header[19]);
            }
            // Group index 99 lies past the program's last group, and the call returns null instead
            // of throwing.
            Assert.Null(IconExtractor.ExtractIconAsStream(exe, 99));
        }

        [Fact]
        public void AnIconOrAPngSavedUnderATmpNameGivesItsImage()
        {
            // Change icon hands the chosen file over as a copy named *.tmp.
            var ico = Convert.FromBase64String("AAABAAEAAQEAAAEAIAAwAAAAFgAAACgAAAABAAAAAgAAAAEAIAAAAAAACAAAAAAAAAAAAAAAAAAAAAAAAAAAAP//AAAAAA==");
            // GetTempFileName names files with a .tmp extension, which is the case the comment
            // above describes.
            string icoPath = Path.GetTempFileName(), pngPath = Path.GetTempFileName();
            File.WriteAllBytes(icoPath, ico);
            // The .ico bytes are converted in memory, and the resulting PNG is written to the
            // second .tmp file.
            var png = IconExtractor.ExtractIconAsStream(new MemoryStream(ico)).ToArray();
            File.WriteAllBytes(pngPath, png);

            // Exactly one icon must be read from the .ico file, and its first pixel must be red.
            Assert.Equal(Color.Red.ToArgb(), IconExtractor.ExtractIcons(icoPath).Single().ToBitmap().GetPixel(0, 0).ToArgb());
            // Mono's Icon reads no PNG images, so the PNG is taken back out of the icon it is put in.
            using (var icon = IconExtractor.ExtractIconAsStream(pngPath, 0))
            {
                // Reading icon 0 from the PNG file and converting it back must reproduce the PNG
                // bytes exactly.
                Assert.Equal(png, IconExtractor.ExtractIconAsStream(icon).ToArray());
            }
            File.Delete(icoPath);
            File.Delete(pngPath);
        }
    }
}
