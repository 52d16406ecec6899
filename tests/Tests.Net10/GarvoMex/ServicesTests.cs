/*
 * Exercises the services the view models call, using files built in a per-test temporary folder.
 * The constructor points AppData and XDG_CONFIG_HOME at that folder, so settings, templates,
 * signing options and snippets are written there; Dispose restores both variables and deletes the
 * folder. The static constructor registers the MSI and MST open actions in the shared Ioc
 * container once. MakePackage and MakeMsi build real MSIX, bundle, MSI and transform files, so the
 * command builders, executable search and database opening all work on actual content.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.DependencyInjection;
using global::GarvoMex.Base;
using global::GarvoMex;
using global::GarvoMex.AppDeployToolkit;
using global::GarvoMex.Services;
using global::GarvoMex.Snippets;
using global::GarvoMex.Templates;
using global::GarvoMex.UI;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Extensions.DependencyInjection;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Signature;
using Xunit;
using Record = Microsoft.Deployment.WindowsInstaller.Record;

namespace Tests.GarvoMex
{
    // The services GarvoMex's view models call, on files made here. %AppData% and the user's data
    // folder (XDG_CONFIG_HOME on Linux) point at a temporary folder.
    public class ServicesTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own unique folder.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "gm-svc-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The original values, which may be null, are kept so that Dispose can restore them. The
        /// variables are process-wide.
        /// </summary>
        private readonly string _appData = Environment.GetEnvironmentVariable("AppData");
        private readonly string _xdg = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public ServicesTests()
        {
            Directory.CreateDirectory(_dir);
            // The trailing separator keeps "%AppData%\SelraTix\x.config" inside the folder here.
            Environment.SetEnvironmentVariable("AppData", _dir + "/");
            // On Linux the user data folder is resolved from XDG_CONFIG_HOME, so it is pointed at
            // the same temporary folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _dir);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("AppData", _appData);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _xdg);
            // Deletes recursively, since the tests leave settings, snippets, packages and
            // databases behind.
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void SettingsSaveAndReload()
        {
            var settings = new MwAppSettings(new TemplatesSettings());
            // The user data folder is derived from the redirected variables: the temporary folder
            // plus "SelraTix".
            Assert.Equal(Path.Combine(_dir, "SelraTix"), MwAppSettings.UserDataDirectory);
            Assert.Equal(MwAppSettings.DetectionMethodRegistry, settings.DefaultDetectionMethod);
            // The shipped templates, V4 the default, point at the toolkit folders beside the program.
            var templates = settings.TemplatesSettings.Templates;
            Assert.Equal(["Standard V4 PSADT Template", "Standard V3 PSADT Template"], templates.Select(t => t.Name));
            Assert.True(templates[0].Default && templates.All(t => t.AppTemplate));
            // A template path is relative and resolves against the program's base directory.
            Assert.True(AppDeployToolkitProject.IsValidProject(Path.GetFullPath(templates[1].Path, settings.BaseDirectory)));

            settings.DefaultDetectionMethod = MwAppSettings.DetectionMethodScript;
            settings.RecentlyOpenedProjects.AddFirst("/p/one");
            // AddFirst puts the newest entry in front, so after reloading the order is "/p/two"
            // then "/p/one".
            settings.RecentlyOpenedProjects.AddFirst("/p/two");
            settings.WindowState = WindowState.Maximized;
            settings.DisplayId = 42;
            templates.Add(new Template { Name = "Mine", Path = "/t/mine" });
            // App settings and template settings are saved separately; both calls are needed for
            // the reload below to see every change.
            settings.Save();
            settings.TemplatesSettings.Save();
            var signing = new SigningSettings { SelectedSigningMethod = "CertificateFileViewModel", CertificatePasswordAsString = "pw", SignOnSaveMW = true };
            // Signing options persist on their own; a fresh SigningSettings below reads them back
            // from the same user folder.
            signing.Save();

            var reloaded = new MwAppSettings(new TemplatesSettings());
            Assert.Equal(MwAppSettings.DetectionMethodScript, reloaded.DefaultDetectionMethod);
            Assert.Equal(["/p/two", "/p/one"], reloaded.RecentlyOpenedProjects);
            // WindowHeight was never set, so it comes back null next to the saved state and
            // display id.
            Assert.Equal((WindowState.Maximized, null, 42UL), (reloaded.WindowState, reloaded.WindowHeight, reloaded.DisplayId));
            // Saved app templates are matched again, not added twice.
            Assert.Equal(["Standard V4 PSADT Template", "Standard V3 PSADT Template", "Mine"], reloaded.TemplatesSettings.Templates.Select(t => t.Name));
            signing = new SigningSettings();
            Assert.Equal(("CertificateFileViewModel", "pw", true), (signing.SelectedSigningMethod, signing.CertificatePasswordAsString, signing.SignOnSaveMW));
        }

        [Fact]
        public async Task SnippetsMigrateMergeAndWrite()
        {
            // Actions of the old version become the user's snippets.
            string actions = Path.Combine(MwAppSettings.UserDataDirectory, "PSADT Actions");
            // Writes two scripts in the old actions layout. One is named like a built-in snippet,
            // so the override can be checked.
            Directory.CreateDirectory(actions);
            File.WriteAllText(Path.Combine(actions, "Stop App.ps1"), "Stop-Process -Name $app" + Environment.NewLine + "Exit");
            File.WriteAllText(Path.Combine(actions, "Execute-MSI.ps1"), "Execute-MSI -Path 'mine.msi'");
            await new SnippetsMigration(MwAppSettings.UserDataDirectory).Migrate();
            // The test expects migration to leave the old folder under the underscore-prefixed
            // name.
            Assert.True(Directory.Exists(Path.Combine(MwAppSettings.UserDataDirectory, "_PSADT Actions")));

            var manager = new SnippetsManager(new MwAppSettings(new TemplatesSettings()));
            var builtIn = manager.Read(SnippetSource.App);
            var all = manager.Read();
            // There are two user snippets, but Execute-MSI replaces a built-in one, so the merged
            // list grows by only one.
            Assert.Equal(builtIn.Count + 1, all.Count);
            // The user's snippet of the same name overrides the built-in one.
            var msi = Assert.Single(all, s => s.Name == "Execute-MSI");
            Assert.Equal((SnippetSource.User, "Execute-MSI -Path 'mine.msi'"), (msi.Source, msi.Body.Single()));
            var stop = Assert.Single(all, s => s.Name == "Stop App");
            // The prefix is derived from the name: "Stop App" becomes lowercase with a hyphen,
            // giving "stop-app".
            Assert.Equal(["stop-app"], stop.Prefix);
            // The body is split into one entry per line, and "$" comes back escaped with a
            // backslash.
            Assert.Equal(["Stop-Process -Name \\$app", "Exit"], stop.Body);
            Assert.Contains("\"stop-app\"", manager.ReadJson());

            // Only the user's snippets are written.
            all.Remove(stop);
            // Write is given the merged list, yet only user snippets are persisted. Reading the
            // user source then shows only Execute-MSI, with "Stop App" gone.
            manager.Write(all);
            Assert.Equal(["Execute-MSI"], manager.Read(SnippetSource.User).Select(s => s.Name));
        }

        /// <summary>
        /// The executable App\Tool.exe is what the package search reduces to "Tool". The identity
        /// Name is what the uninstall line removes.
        /// </summary>
        private const string Manifest = "<Package xmlns=\"http://schemas.microsoft.com/appx/manifest/foundation/windows10\"><Identity Name=\"Contoso.App\" Version=\"1.0.0.0\"/>"
            + "<Applications><Application Id=\"App\" Executable=\"App\\Tool.exe\"/></Applications></Package>";
        /// <summary>
        /// The bundle lists a resource package before the application package.
        /// </summary>
        private const string BundleManifest = "<Bundle xmlns=\"http://schemas.microsoft.com/appx/2013/bundle\"><Identity Name=\"Contoso.Bundle\" Version=\"1.0.0.0\"/>"
            + "<Packages><Package Type=\"resource\" FileName=\"res.msix\"/><Package Type=\"application\" FileName=\"App_x64.msix\"/></Packages></Bundle>";

        // An MSIX with its manifest; a bundle holding it.
        private string MakePackage(string name)
        {
            string path = Path.Combine(_dir, name);
            bool bundle = name.Contains("bundle");
            string package = bundle ? MakePackage("App_x64.msix") : null;
            using var zip = ZipFile.Open(path, ZipArchiveMode.Create);
            using (var writer = new StreamWriter(zip.CreateEntry(bundle ? "AppxMetadata/AppxBundleManifest.xml" : "AppxManifest.xml").Open()))
                writer.Write(bundle ? BundleManifest : Manifest);
            if (bundle)
                zip.CreateEntryFromFile(package, "App_x64.msix");
            return path;
        }

        [Theory]
        [InlineData("Setup 'x'.exe", AdtVersion.V3, "Execute-Process -Path 'Setup ''x''.exe' -Parameters \"\"", null)]
        [InlineData("setup.EXE", AdtVersion.V4, "Start-ADTProcess -FilePath 'setup.EXE' -ArgumentList \"\"", null)]
        [InlineData("fix.msp", AdtVersion.V3, "Execute-MSI -Action 'Patch' -Path 'fix.msp'", null)]
        [InlineData("fix.msp", AdtVersion.V4, "Start-ADTMspProcess -FilePath 'fix.msp'", null)]
        [InlineData("App.msix", AdtVersion.V3, "Add-AppxPackage -Path (Join-Path -Path $dirFiles -ChildPath 'App.msix')", "'Contoso.App'")]
        [InlineData("App.appx", AdtVersion.V4, "Add-AppxPackage -Path (Join-Path -Path $adtSession.DirFiles -ChildPath 'App.appx')", "'Contoso.App'")]
        [InlineData("App.msixbundle", AdtVersion.V4, "Add-AppxPackage -Path (Join-Path -Path $adtSession.DirFiles -ChildPath 'App.msixbundle')", "'Contoso.Bundle'")]
        [InlineData("App.appxbundle", AdtVersion.V3, "Add-AppxPackage -Path (Join-Path -Path $dirFiles -ChildPath 'App.appxbundle')", "'Contoso.Bundle'")]
        public void CommandBuildersGiveTheToolkitLines(string fileName, AdtVersion version, string install, string packageName)
        {
            // Only the package cases need a real file, because their builders read the manifest
            // identity; the other builders work from the path alone.
            string path = packageName != null ? MakePackage(fileName) : Path.Combine(_dir, fileName);
            var builder = Locator().FindBuilder(path);
            // None of these file types needs an MSI database opened first.
            Assert.False(builder.RequiresDatabase());
            Assert.Equal(install, builder.BuildInstallCommand(path, version));
            // Packages uninstall by identity name through Get-AppxPackage. A patch has no
            // uninstall line, so the result is an empty string. An executable reuses its install
            // line.
            Assert.Equal(packageName != null ? $"Get-AppxPackage -Name {packageName} | Remove-AppxPackage" : fileName.EndsWith(".msp") ? "" : install,
                builder.BuildUninstallCommand(path, version));
            // Every case expects the repair line to equal the install line.
            Assert.Equal(install, builder.BuildRepairCommand(path, version));
            if (packageName != null)
                Assert.Equal(["Tool"], fileName.Contains("bundle") ? ExecutablesSearch.SearchAppxBundle(path) : ExecutablesSearch.SearchAppx(path));
        }

        // Every builder of the core, as App registers them.
        private static ExecuteInstallerCommandBuilderLocator Locator() => new(typeof(ExecutablesSearch).Assembly.GetTypes()
            .Where(type => !type.IsInterface && typeof(IExecuteInstallerCommandBuilder).IsAssignableFrom(type))
            .Select(type => (IExecuteInstallerCommandBuilder)Activator.CreateInstance(type)));

        /// <summary>
        /// Ioc.Default can be configured only once, so registration sits in the static constructor,
        /// which runs once before the class is first used. Both open actions are registered under
        /// one interface.
        /// </summary>
        static ServicesTests() => Ioc.Default.ConfigureServices(new ServiceCollection()
            .AddSingleton<IOpenDatabaseAction, OpenMsiAction>()
            .AddSingleton<IOpenDatabaseAction, OpenMstAction>()
            .BuildServiceProvider());

        /// <summary>
        /// Stub dialogs: errors are dropped, and a file pick returns Picked whatever extensions are
        /// asked for.
        /// </summary>
        private class Dialogs : IDialogService
        {
            /// <summary>
            /// Stays null until a test sets it, so a pick made before that returns null.
            /// </summary>
            public string Picked;

            public Task ShowErrorAsync(string message) => Task.CompletedTask;

            public Task<string> PickFile(params string[] extensions) => Task.FromResult(Picked);
        }

        /// <summary>
        /// The two codes differ only in the second group. The transform switches the product code
        /// from A to B.
        /// </summary>
        private const string CodeA = "{11111111-AAAA-2222-3333-444444444444}", CodeB = "{11111111-BBBB-2222-3333-444444444444}";

        // A 2x2 icon, 24 bits a pixel, its top right pixel transparent (AND mask).
        private static readonly byte[] Icon = Convert.FromBase64String(
            "AAABAAEAAgIAAAEAGABAAAAAFgAAACgAAAACAAAABAAAAAEAGAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAD/AAAA/wAAAAAA/////wAAAAAAAEAAAAA=");

        /// <summary>
        /// Builds a minimal MSI with Property, File and Icon tables, plus a summary Template whose
        /// platform part the General page reads. File names use the short|long form, and
        /// "readme.txt" gives a non-executable to skip.
        /// </summary>
        private string MakeMsi(string name)
        {
            string path = Path.Combine(_dir, name);
            using var db = new Database(path, DatabaseOpenMode.Create);
            db.Execute("CREATE TABLE `Property` (`Property` CHAR(72) NOT NULL, `Value` CHAR(0) NOT NULL LOCALIZABLE PRIMARY KEY `Property`)");
            db.Execute("CREATE TABLE `File` (`File` CHAR(72) NOT NULL, `FileName` CHAR(255) NOT NULL PRIMARY KEY `File`)");
            db.Execute("CREATE TABLE `Icon` (`Name` CHAR(72) NOT NULL, `Data` OBJECT NOT NULL PRIMARY KEY `Name`)");
            foreach (string[] p in new[] { ["ProductName", "Contoso Tool"], ["ProductVersion", "2.1.0"], ["Manufacturer", "Contoso"], ["ProductCode", CodeA], new[] { "ARPPRODUCTICON", "app.ico" } })
                db.Execute("INSERT INTO `Property` (`Property`, `Value`) VALUES (?, ?)", new Record(p[0], p[1]));
            foreach (string[] f in new[] { ["f1", "TOOL~1.EXE|Tool.exe"], ["f2", "readme.txt"], new[] { "f3", "helper.exe" } })
                db.Execute("INSERT INTO `File` (`File`, `FileName`) VALUES (?, ?)", new Record(f[0], f[1]));
            // The icon bytes go in as a stream, because the Data column is of type OBJECT.
            db.Execute("INSERT INTO `Icon` (`Name`, `Data`) VALUES (?, ?)", new Record("app.ico", new MemoryStream(Icon)));
            db.SummaryInfo.Template = "x64;1033";
            // Without Commit the new database would not be written.
            db.Commit();
            return path;
        }

        [Fact]
        public async Task OpenedMsiAndTransformGiveWhatThePagesShowAndWrite()
        {
            // Changed.msi exists only to be diffed against App.msi into App.mst. It is deleted
            // afterwards, so the folder then holds exactly one MSI.
            string msi = MakeMsi("App.msi"), changed = MakeMsi("Changed.msi"), mst = Path.Combine(_dir, "App.mst");
            // The using block closes both databases before the file is deleted.
            using (var db = new Database(changed, DatabaseOpenMode.Transact))
            using (var reference = new Database(msi))
            {
                db.Execute("UPDATE `Property` SET `Value` = ? WHERE `Property` = ?", new Record("Contoso Tool Pro", "ProductName"));
                db.Execute("UPDATE `Property` SET `Value` = ? WHERE `Property` = ?", new Record(CodeB, "ProductCode"));
                db.GenerateTransform(reference, mst);
                // Adds the transform's summary information, with no error suppression or
                // validation flags.
                db.CreateTransformSummaryInfo(reference, mst, TransformErrors.None, TransformValidations.None);
            }
            File.Delete(changed);

            var dialogs = new Dialogs();
            var service = new OpenDatabaseService(dialogs);
            var locator = Locator();
            foreach (string file in new[] { msi, mst })
            {
                // A lone transform takes the one MSI of its folder.
                var files = await service.CollectDatabaseFiles([file]);
                // The MSI itself yields no transform. The lone transform finds App.msi beside it.
                Assert.Equal((msi, file == mst ? mst : null, true), (files.MsiPath, files.MstPath, files.CollectionCompleted));
                // Opening loads the database into the shared MsiDatabaseManager. The finally block
                // closes it so the next pass starts clean.
                service.OpenDatabase(files, ProgressCallback.Empty);
                try
                {
                    // What the General page reads.
                    var db = MsiDatabaseManager.GetDatabase();
                    // Returns null when the property has no row.
                    string Read(string property) => db.FindTable("Property").FindRows().Where("Property", property).GetSingleResult()?["Value"].ValueAsString();
                    // Through the transform, ProductName reads as the changed value. The platform
                    // comes from the summary Template "x64;1033".
                    Assert.Equal((file == mst ? "Contoso Tool Pro" : "Contoso Tool", "2.1.0", "Contoso", "x64"),
                        (Read("ProductName"), Read("ProductVersion"), Read("Manufacturer"), db.SummaryInfo.Platform));
                    // The icon row is found through the ARPPRODUCTICON property, which is
                    // "app.ico".
                    using (var icon = (Stream)db.FindTable("Icon").FindRows().Where("Name", Read("ARPPRODUCTICON")).GetSingleResult()["Data"].Value)
                    using (var png = IconExtractor.ExtractIconAsStream(icon))
                        Assert.Equal("89504E470D0A1A0A0000000D4948445200000002000000020806", Convert.ToHexString(png.ToArray(), 0, 26));
                    // readme.txt is skipped. Executables come back as long names without
                    // extension, so "TOOL~1.EXE|Tool.exe" gives "Tool".
                    Assert.Equal(["Tool", "helper"], ExecutablesSearch.SearchDatabase(db));

                    // What the main-action pages write.
                    var builder = locator.FindBuilder(file);
                    Assert.True(builder.RequiresDatabase());
                    // V3 takes "-Transform" and V4 takes "-Transforms". Repair never adds the
                    // transform, and uninstall uses the code that applies after the transform: B
                    // with App.mst, A with App.msi alone.
                    string transform = file == mst ? " -Transform 'App.mst'" : "";
                    Assert.Equal([$"Execute-MSI -Action 'Install' -Path 'App.msi'{transform}", $"Execute-MSI -Action 'Uninstall' -Path '{(file == mst ? CodeB : CodeA)}'",
                            "Execute-MSI -Action 'Repair' -Path 'App.msi'", $"Start-ADTMsiProcess -Action Install -FilePath 'App.msi'{transform.Replace("-Transform", "-Transforms")}",
                            $"Start-ADTMsiProcess -Action Uninstall -ProductCode '{(file == mst ? CodeB : CodeA)}'", "Start-ADTMsiProcess -Action Repair -FilePath 'App.msi'"],
                        new[] { AdtVersion.V3, AdtVersion.V4 }.SelectMany(v => new[] { builder.BuildInstallCommand(file, v), builder.BuildUninstallCommand(file, v), builder.BuildRepairCommand(file, v) }));
                }
                finally
                {
                    MsiDatabaseManager.CloseDatabase();
                }
            }

            // With no MSI beside it, the user picks the transform's MSI; two files of one kind are refused.
            string elsewhere = Path.Combine(Directory.CreateDirectory(Path.Combine(_dir, "t")).FullName, "App.mst");
            File.Move(mst, elsewhere);
            dialogs.Picked = msi;
            Assert.Equal(msi, (await service.CollectDatabaseFiles([elsewhere])).MsiPath);
            await Assert.ThrowsAsync<AppRuntimeException>(() => service.CollectDatabaseFiles([msi, Path.Combine(_dir, "B.MSI")]));
        }
    }
}
