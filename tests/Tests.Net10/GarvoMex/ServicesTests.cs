using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using global::GarvoMex;
using global::GarvoMex.AppDeployToolkit;
using global::GarvoMex.Services;
using global::GarvoMex.Snippets;
using global::GarvoMex.Templates;
using global::GarvoMex.UI;
using Microsoft.Extensions.DependencyInjection;
using SelraTix.Signature;
using Xunit;

namespace Tests.GarvoMex
{
    // The services GarvoMex's view models call, on files made here. %AppData% and the user's data
    // folder (XDG_CONFIG_HOME on Linux) point at a temporary folder.
    public class ServicesTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "gm-svc-" + Guid.NewGuid().ToString("N"));
        private readonly string _appData = Environment.GetEnvironmentVariable("AppData");
        private readonly string _xdg = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public ServicesTests()
        {
            Directory.CreateDirectory(_dir);
            // The trailing separator keeps "%AppData%\SelraTix\x.config" inside the folder here.
            Environment.SetEnvironmentVariable("AppData", _dir + "/");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _dir);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("AppData", _appData);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _xdg);
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void SettingsSaveAndReload()
        {
            var settings = new MwAppSettings(new TemplatesSettings());
            Assert.Equal(Path.Combine(_dir, "SelraTix"), MwAppSettings.UserDataDirectory);
            Assert.Equal(MwAppSettings.DetectionMethodRegistry, settings.DefaultDetectionMethod);
            Assert.Equal(@"HKLM\SOFTWARE\InstalledApps", settings.DetectionRegistryKeyPath);
            Assert.True(settings.PromptToOpenFilesDirectory);
            Assert.Equal(Path.Combine(MwAppSettings.UserDataDirectory, "psadt.code-snippets"), settings.UserSnippetsFile);
            // The shipped templates, V4 the default, point at the toolkit folders beside the program.
            var templates = settings.TemplatesSettings.Templates;
            Assert.Equal(["Standard V4 PSADT Template", "Standard V3 PSADT Template"], templates.Select(t => t.Name));
            Assert.True(templates[0].Default && templates.All(t => t.AppTemplate));
            Assert.True(AppDeployToolkitProject.IsValidProject(Path.GetFullPath(templates[1].Path, settings.BaseDirectory)));

            settings.EnablePSES = true;
            settings.DefaultDetectionMethod = MwAppSettings.DetectionMethodScript;
            settings.RecentlyOpenedProjects.AddFirst("/p/one");
            settings.RecentlyOpenedProjects.AddFirst("/p/two");
            settings.WindowState = WindowState.Maximized;
            settings.WindowHeight = 700;
            settings.DisplayId = 42;
            templates.Add(new Template { Name = "Mine", Path = "/t/mine" });
            settings.Save();
            settings.TemplatesSettings.Save();
            var signing = new SigningSettings { SelectedSigningMethod = "CertificateFileViewModel", CertificatePasswordAsString = "pw", SignOnSaveMW = true };
            signing.Save();

            var reloaded = new MwAppSettings(new TemplatesSettings());
            Assert.True(reloaded.EnablePSES);
            Assert.Equal(MwAppSettings.DetectionMethodScript, reloaded.DefaultDetectionMethod);
            Assert.Equal(["/p/two", "/p/one"], reloaded.RecentlyOpenedProjects);
            Assert.Equal((WindowState.Maximized, 700, 42UL), (reloaded.WindowState, reloaded.WindowHeight, reloaded.DisplayId));
            Assert.Null(reloaded.WindowWidth);
            // Saved app templates are matched again, not added twice.
            Assert.Equal(["Standard V4 PSADT Template", "Standard V3 PSADT Template", "Mine"], reloaded.TemplatesSettings.Templates.Select(t => t.Name));
            var signingReloaded = new SigningSettings();
            Assert.Equal(("CertificateFileViewModel", "pw", true), (signingReloaded.SelectedSigningMethod, signingReloaded.CertificatePasswordAsString, signingReloaded.SignOnSaveMW));
            Assert.Null(signingReloaded.CertificateThumbprint);
        }

        [Fact]
        public async System.Threading.Tasks.Task SnippetsMigrateMergeAndWrite()
        {
            // Actions of the old version become the user's snippets.
            string actions = Path.Combine(MwAppSettings.UserDataDirectory, "PSADT Actions");
            Directory.CreateDirectory(actions);
            File.WriteAllText(Path.Combine(actions, "Stop App.ps1"), "Stop-Process -Name $app" + Environment.NewLine + "Exit");
            File.WriteAllText(Path.Combine(actions, "Execute-MSI.ps1"), "Execute-MSI -Path 'mine.msi'");
            await new SnippetsMigration(MwAppSettings.UserDataDirectory).Migrate();
            Assert.False(Directory.Exists(actions));
            Assert.True(Directory.Exists(Path.Combine(MwAppSettings.UserDataDirectory, "_PSADT Actions")));

            var manager = new SnippetsManager(new MwAppSettings(new TemplatesSettings()));
            var builtIn = manager.Read(SnippetSource.App);
            Assert.Contains(builtIn, s => s.Name == "Execute-MSI");
            var all = manager.Read();
            Assert.Equal(builtIn.Count + 1, all.Count);
            // The user's snippet of the same name overrides the built-in one.
            var msi = Assert.Single(all, s => s.Name == "Execute-MSI");
            Assert.Equal((SnippetSource.User, "Execute-MSI -Path 'mine.msi'"), (msi.Source, msi.Body.Single()));
            var stop = Assert.Single(all, s => s.Name == "Stop App");
            Assert.Equal(["stop-app"], stop.Prefix);
            Assert.Equal(["Stop-Process -Name \\$app", "Exit"], stop.Body);
            Assert.Contains("\"stop-app\"", manager.ReadJson());

            // Only the user's snippets are written.
            all.Remove(stop);
            manager.Write(all);
            Assert.Equal(["Execute-MSI"], manager.Read(SnippetSource.User).Select(s => s.Name));
        }

        private string MakePackage(string name, string manifestEntry, string manifest)
        {
            string path = Path.Combine(_dir, name);
            using var zip = ZipFile.Open(path, ZipArchiveMode.Create);
            using (var writer = new StreamWriter(zip.CreateEntry(manifestEntry).Open()))
                writer.Write(manifest);
            zip.CreateEntry("App/Tool.exe");
            return path;
        }

        [Theory]
        [InlineData("Setup 'x'.exe", AdtVersion.V3, "Execute-Process -Path 'Setup ''x''.exe' -Parameters \"\"", null, null)]
        [InlineData("setup.EXE", AdtVersion.V4, "Start-ADTProcess -FilePath 'setup.EXE' -ArgumentList \"\"", null, null)]
        [InlineData("App.msix", AdtVersion.V3, "Add-AppxPackage -Path (Join-Path -Path $dirFiles -ChildPath 'App.msix')",
            "Get-AppxPackage -Name 'Contoso.App' | Remove-AppxPackage", null)]
        [InlineData("App.appx", AdtVersion.V4, "Add-AppxPackage -Path (Join-Path -Path $adtSession.DirFiles -ChildPath 'App.appx')",
            "Get-AppxPackage -Name 'Contoso.App' | Remove-AppxPackage", null)]
        [InlineData("App.msixbundle", AdtVersion.V4, "Add-AppxPackage -Path (Join-Path -Path $adtSession.DirFiles -ChildPath 'App.msixbundle')",
            "Get-AppxPackage -Name 'Contoso.Bundle' | Remove-AppxPackage", null)]
        [InlineData("App.appxbundle", AdtVersion.V3, "Add-AppxPackage -Path (Join-Path -Path $dirFiles -ChildPath 'App.appxbundle')",
            "Get-AppxPackage -Name 'Contoso.Bundle' | Remove-AppxPackage", null)]
        public void CommandBuildersGiveTheToolkitLines(string fileName, AdtVersion version, string install, string uninstall, string repair)
        {
            string path = fileName.Contains("bundle")
                ? MakePackage(fileName, "AppxMetadata/AppxBundleManifest.xml", "<Bundle xmlns=\"http://schemas.microsoft.com/appx/2013/bundle\"><Identity Name=\"Contoso.Bundle\" Version=\"1.0.0.0\"/></Bundle>")
                : fileName.StartsWith("App") ? MakePackage(fileName, "AppxManifest.xml", "<Package xmlns=\"http://schemas.microsoft.com/appx/manifest/foundation/windows10\"><Identity Name=\"Contoso.App\" Version=\"1.0.0.0\"/></Package>")
                : Path.Combine(_dir, fileName);
            var builder = Locator().FindBuilder(path);
            Assert.False(builder.RequiresDatabase());
            Assert.Equal(install, builder.BuildInstallCommand(path, version));
            Assert.Equal(uninstall ?? install, builder.BuildUninstallCommand(path, version));
            Assert.Equal(repair ?? install, builder.BuildRepairCommand(path, version));
        }

        // Registered the way App does.
        private static ExecuteInstallerCommandBuilderLocator Locator() => new ServiceCollection()
            .AddSingleton<ExecuteInstallerCommandBuilderLocator>()
            .AddSingleton<IExecuteInstallerCommandBuilder, ExeExecuteInstallerCommandBuilder>()
            .AddSingleton<IExecuteInstallerCommandBuilder, AppXExecuteInstallerCommandBuilder>()
            .AddSingleton<IExecuteInstallerCommandBuilder, MsixExecuteInstallerCommandBuilder>()
            .AddSingleton<IExecuteInstallerCommandBuilder, MsixBundleExecuteInstallerCommandBuilder>()
            .AddSingleton<IExecuteInstallerCommandBuilder, AppXBundleExecuteInstallerCommandBuilder>()
            .BuildServiceProvider().GetService<ExecuteInstallerCommandBuilderLocator>();
    }
}
