using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation.Language;
using GarvoMex.AppDeployToolkit;
using Xunit;
using V3Filter = GarvoMex.AppDeployToolkit.V3.RemoveMsiUsingProductNameFilterScript;
using V4Filter = GarvoMex.AppDeployToolkit.V4.RemoveMsiUsingProductNameFilterScript;
using V4Name = GarvoMex.AppDeployToolkit.V4.RemoveMsiUsingProductNameScript;

namespace Tests.GarvoMex
{
    // Projects made from the shipped toolkit templates, edited through the model the UI uses,
    // saved, checked with the PowerShell parser and opened again.
    public class ProjectModelTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "gm-tests-" + Guid.NewGuid().ToString("N"));
        private readonly List<string> _drafts = [];

        public void Dispose()
        {
            foreach (string dir in _drafts.Append(_dir).Where(Directory.Exists))
                Directory.Delete(dir, true);
        }

        private static string Template(string version) => Path.Combine(IAdtFilesAndFolders.DefaultToolkitRootDirectory, version);

        private AppDeployToolkitProject New(string version)
        {
            var project = AppDeployToolkitProject.New(Template(version));
            _drafts.Add(project.Path);
            return project;
        }

        private static void AssertValidPowerShell(string script)
        {
            Parser.ParseInput(script, out _, out ParseError[] errors);
            Assert.Empty(errors.Select(error => $"{error.Extent.StartLineNumber}: {error.Message}"));
        }

        [Theory]
        [InlineData("v3")]
        [InlineData("v4")]
        public void EditedProjectSavesAndReopensWithTheEdits(string version)
        {
            bool v3 = version == "v3";
            var project = New(version);
            Assert.True(project.IsDraft);
            Assert.Equal(v3 ? AdtVersion.V3 : AdtVersion.V4, project.MajorVersion);
            var script = project.DeployApplicationPs1File;
            Assert.Equal(v3 ? "3.10.2" : "4.1.0", script.SessionVariables.DeployAppScriptVersion);
            Assert.Equal("<author name>", script.SessionVariables.AppScriptAuthor);

            // Session variables
            var variables = script.SessionVariables;
            variables.AppName = "Tool 'Pro'";
            variables.AppVersion = "2.5";
            variables.AppVendor = "Contoso";
            variables.AppArchitecture = "x64";
            variables.DeployMode = v3 ? "Silent" : "NonInteractive";
            variables.SuppressRebootPassThru = false;
            variables.IsTerminalServerMode = true;
            if (variables is global::GarvoMex.AppDeployToolkit.V41.IAdtSessionVariables v41)
            {
                v41.ForceWimDetection = true;
                v41.RequireAdmin = false;
                v41.NoSessionDetection = true;
                v41.AppProcessesToClose = "@{ Name = 'tool'; Description = $null }";
            }

            // Main action and pre-install commands
            script.Install.Script = "Start-Process -FilePath 'setup.exe' -Wait\nif ($true) {\n    Write-Output 'done'\n}";
            var welcome = script.PreInstall.ShowInstallWelcomeCommand;
            welcome.ShowInstallationWelcome = true;
            welcome.ProcessesToClose = v3 ? "tool,helper" : "$adtSession.AppProcessesToClose";
            welcome.IsForceCountdownTime = true;
            welcome.CountdownTime = 600;
            welcome.AllowDefer = false;
            welcome.AllowDeferCloseApps = true;
            welcome.DeferTimes = 2;
            welcome.MinimizeWindows = false;
            welcome.BlockExecution = true;
            var prompt = script.PreInstall.ShowInstallPromptCommand;
            prompt.ShowCustomMessage = true;
            prompt.CustomMessageText = "first";
            prompt.CustomMessageText = "It's $0 `n";
            script.PreUninstall.ShowInstallProgressCommand.ShowInstallationProgress = false;
            script.PostInstall.ShowInstallPromptCommand.ShowCustomMessage = true;
            script.PostInstall.ShowInstallPromptCommand.CustomMessageText = "Installed";

            // One upgrade action of each kind
            var upgrade = script.PreInstall.Upgrade;
            var byCode = upgrade.NewRemoveMsiUsingProductCodeScript();
            byCode.ProductName = "Old Tool";
            byCode.ProductVersion = "1.0";
            byCode.ProductCode = "{11111111-2222-3333-4444-555555555555}";
            byCode.Parameters = "/norestart";
            byCode.ContinueOnError = true;
            var byExe = upgrade.NewRemoveExeUsingCommandLineScript();
            byExe.ProductName = "Old Exe";
            byExe.UninstallExePath = @"$envProgramFiles\Old ""Exe""\uninstall.exe";
            byExe.Parameters = "/S";
            var byName = upgrade.NewRemoveMsiUsingProductNameScript();
            byName.ProductName = "Java";
            if (byName is global::GarvoMex.AppDeployToolkit.V3.IRemoveMsiUsingProductNameScript nameV3)
            {
                nameV3.Exact = true;
                nameV3.IncludedApplications = [new V3Filter { Property = V3Filter.RemoveMsiUsingProductNameFilterProperty.Is64BitApplication, MatchType = V3Filter.RemoveMsiUsingProductNameFilterMatchType.Exact, Value = "$true" }];
                nameV3.ExcludedApplications =
                [
                    new V3Filter { Property = V3Filter.RemoveMsiUsingProductNameFilterProperty.DisplayName, MatchType = V3Filter.RemoveMsiUsingProductNameFilterMatchType.Contains, Value = "Java 8 -x" },
                    new V3Filter { Property = V3Filter.RemoveMsiUsingProductNameFilterProperty.Publisher, MatchType = V3Filter.RemoveMsiUsingProductNameFilterMatchType.WildCard, Value = "Ora*" }
                ];
            }
            else
            {
                var nameV4 = (global::GarvoMex.AppDeployToolkit.V4.IRemoveMsiUsingProductNameScript)byName;
                nameV4.NameMatchType = V4Name.RemoveMsiUsingProductNameMatchType.Exact;
                nameV4.Filters =
                [
                    new V4Filter { Property = V4Filter.RemoveMsiUsingProductNameFilterProperty.DisplayVersion, MatchType = V4Filter.RemoveMsiUsingProductNameFilterMatchType.Like, Value = "8.*" },
                    new V4Filter { Property = V4Filter.RemoveMsiUsingProductNameFilterProperty.Is64BitApplication, MatchType = V4Filter.RemoveMsiUsingProductNameFilterMatchType.Equals, Value = "$true" }
                ];
            }
            upgrade.Actions = [byCode, byExe, byName];

            // A config option, the project's own details and the detection script
            project.Config.Toolkit_LogPath = @"C:\Logs\It's";
            project.Config.MSI_MutexWaitTime = 300;
            project.Config.Toolkit_CompressLogs = true;
            project.Description = "A tool";
            project.IntuneAppCategories = ["Business"];
            project.DetectionScript = "Test-Path 'C:\\tool.exe'";
            project.AppLogo = new LogoSource([1, 2, 3]);

            string target = Path.Combine(_dir, version);
            project.Save(target, false);
            Assert.False(project.IsDraft);
            string saved = File.ReadAllText(Path.Combine(target, project.FilesAndFolders.ADTScriptRelativePath));
            AssertValidPowerShell(saved);

            var reopened = AppDeployToolkitProject.Open(target);
            script = reopened.DeployApplicationPs1File;
            variables = script.SessionVariables;
            Assert.Equal(("Tool 'Pro'", "2.5", "Contoso", "x64"), (variables.AppName, variables.AppVersion, variables.AppVendor, variables.AppArchitecture));
            Assert.Equal(v3 ? "Silent" : "NonInteractive", variables.DeployMode);
            Assert.False(variables.SuppressRebootPassThru);
            Assert.True(variables.IsTerminalServerMode);
            if (variables is global::GarvoMex.AppDeployToolkit.V41.IAdtSessionVariables read41)
            {
                Assert.Equal((true, false, true, false), (read41.ForceWimDetection, read41.RequireAdmin, read41.NoSessionDetection, read41.NoOobeDetection));
                Assert.Equal("@{ Name = 'tool'; Description = $null }", read41.AppProcessesToClose);
            }

            Assert.Equal("Start-Process -FilePath 'setup.exe' -Wait\nif ($true) {\n    Write-Output 'done'\n}", script.Install.Script.ReplaceLineEndings("\n"));
            welcome = script.PreInstall.ShowInstallWelcomeCommand;
            Assert.Equal(v3 ? "tool,helper" : "$adtSession.AppProcessesToClose", welcome.ProcessesToClose);
            Assert.Equal((true, 600, false, true, 2, false, true),
                (welcome.IsForceCountdownTime, welcome.CountdownTime, welcome.AllowDefer, welcome.AllowDeferCloseApps, welcome.DeferTimes, welcome.MinimizeWindows, welcome.BlockExecution));
            Assert.Equal("It's $0 `n", script.PreInstall.ShowInstallPromptCommand.CustomMessageText);
            Assert.True(script.PreInstall.ShowInstallProgressCommand.ShowInstallationProgress);
            Assert.False(script.PreUninstall.ShowInstallProgressCommand.ShowInstallationProgress);
            Assert.Equal((true, "Installed"), (script.PostInstall.ShowInstallPromptCommand.ShowCustomMessage, script.PostInstall.ShowInstallPromptCommand.CustomMessageText));
            Assert.False(script.PostUninstall.ShowInstallPromptCommand.ShowCustomMessage);

            var actions = script.PreInstall.Upgrade.Actions;
            Assert.Equal(3, actions.Count);
            var code = Assert.IsAssignableFrom<IRemoveMsiUsingProductCodeScript>(actions[0]);
            Assert.Equal(("Old Tool", "1.0", "{11111111-2222-3333-4444-555555555555}", "/norestart", true), (code.ProductName, code.ProductVersion, code.ProductCode, code.Parameters, code.ContinueOnError));
            var exe = Assert.IsAssignableFrom<IRemoveExeUsingCommandLineScript>(actions[1]);
            Assert.Equal(("Old Exe", @"$envProgramFiles\Old ""Exe""\uninstall.exe", "/S", false), (exe.ProductName, exe.UninstallExePath, exe.Parameters, exe.ContinueOnError));
            if (v3)
            {
                var name = Assert.IsAssignableFrom<global::GarvoMex.AppDeployToolkit.V3.IRemoveMsiUsingProductNameScript>(actions[2]);
                Assert.Equal(("Java", true), (name.ProductName, name.Exact));
                Assert.Equal(["Is64BitApplication $true Exact"], name.IncludedApplications.Select(f => $"{f.Property} {f.Value} {f.MatchType}"));
                Assert.Equal(["DisplayName Java 8 -x Contains", "Publisher Ora* WildCard"], name.ExcludedApplications.Select(f => $"{f.Property} {f.Value} {f.MatchType}"));
            }
            else
            {
                var name = Assert.IsAssignableFrom<global::GarvoMex.AppDeployToolkit.V4.IRemoveMsiUsingProductNameScript>(actions[2]);
                Assert.Equal(("Java", V4Name.RemoveMsiUsingProductNameMatchType.Exact, V4Name.RemoveMsiUsingProductNameFiltersEditingMode.Simple), (name.ProductName, name.NameMatchType, name.FiltersEditingMode));
                Assert.Equal(["DisplayVersion 8.* Like", "Is64BitApplication $true Equals"], name.Filters.Select(f => $"{f.Property} {f.Value} {f.MatchType}"));
            }

            Assert.Equal((@"C:\Logs\It's", 300, true), (reopened.Config.Toolkit_LogPath, reopened.Config.MSI_MutexWaitTime, reopened.Config.Toolkit_CompressLogs));
            Assert.Equal(("A tool", "Business", "Test-Path 'C:\\tool.exe'"), (reopened.Description, reopened.IntuneAppCategories.Single(), reopened.DetectionScript));
            Assert.Equal(new byte[] { 1, 2, 3 }, reopened.AppLogo.Data);

            // Saving again without edits keeps the script as it is
            reopened.Save(null, false);
            Assert.Equal(saved, File.ReadAllText(Path.Combine(target, project.FilesAndFolders.ADTScriptRelativePath)));
        }

        [Fact]
        public void V4ConfigLayersTheUserFileOverTheModuleFile()
        {
            var project = New("v4");
            var config = Assert.IsAssignableFrom<global::GarvoMex.AppDeployToolkit.V4.IAdtConfig>(project.Config);
            // The template's user file holds the company name only; the rest comes from the module file
            Assert.Equal("PSAppDeployToolkit", config.Toolkit_CompanyName);
            Assert.Equal(@"$envWinDir\Logs\Software", config.Toolkit_LogPath);
            Assert.Equal(3300, config.InstallationUI_Timeout);
            Assert.True(config.IsToolkit_UIOptionsEnabled(nameof(config.InstallationUI_Timeout)));
            Assert.False(config.IsToolkit_OptionsEnabled("Toolkit_Missing"));
            Assert.Null(config.UI_FluentAccentColor);
            Assert.Equal("4.1.0", config.LatestVersion);

            config.Toolkit_CompanyName = "Contoso";
            config.UI_DialogStyle = "Classic";
            project.Save(_dir, false);

            string moduleFile = File.ReadAllText(Path.Combine(_dir, "PSAppDeployToolkit", "Config", "config.psd1"));
            Assert.Contains("DialogStyle = 'Fluent'", moduleFile);
            string userFile = File.ReadAllText(Path.Combine(_dir, "Config", "config.psd1"));
            Assert.Contains("CompanyName = 'Contoso'", userFile);
            Assert.Contains("DialogStyle = 'Classic'", userFile);
            AssertValidPowerShell(userFile);
            var reopened = (global::GarvoMex.AppDeployToolkit.V4.IAdtConfig)AppDeployToolkitProject.Open(_dir).Config;
            Assert.Equal(("Contoso", "Classic", 3300), (reopened.Toolkit_CompanyName, reopened.UI_DialogStyle, reopened.InstallationUI_Timeout));
        }

        [Fact]
        public void V3ConfigReadsAndWritesTheXmlFile()
        {
            var project = New("v3");
            var config = Assert.IsAssignableFrom<global::GarvoMex.AppDeployToolkit.V3.IAdtConfig>(project.Config);
            Assert.Equal(("AppDeployToolkitLogo.ico", "AppDeployToolkitLogo.png", 6900), (config.Assets_Logo, config.Assets_Toast, config.InstallationUI_Timeout));
            Assert.True(config.IsToolkit_Toast_OptionsEnabled(nameof(config.Toast_Disable)));
            Assert.False(config.IsToolkit_MSIOptionsEnabled(nameof(config.Toast_Disable)));

            config.Toast_Disable = true;
            config.Toast_AppName = "Contoso";
            project.Save(_dir, false);
            var reopened = (global::GarvoMex.AppDeployToolkit.V3.IAdtConfig)AppDeployToolkitProject.Open(_dir).Config;
            Assert.Equal((true, "Contoso"), (reopened.Toast_Disable, reopened.Toast_AppName));
        }

        [Fact]
        public void AFolderWithoutAToolkitScriptIsNoProject()
        {
            Directory.CreateDirectory(_dir);
            Assert.False(AppDeployToolkitProject.IsValidProject(_dir));
            Assert.Throws<InvalidADTProjectException>(() => AppDeployToolkitProject.Open(_dir));
            Assert.Throws<InvalidADTProjectException>(() => AppDeployToolkitProject.New(_dir));
        }

        [Fact]
        public void AnIconLogoShowsEachImageAsPngTheLargestFirst()
        {
            // A 2x2 bitmap image, then the same as PNG entered as 16x16, in one .ico, kept in the saved project.
            byte[] single = Convert.FromBase64String("AAABAAEAAgIAAAEAGABAAAAAFgAAACgAAAACAAAABAAAAAEAGAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAD/AAAA/wAAAAAA/////wAAAAAAAEAAAAA=");
            byte[] bitmap = single[22..], png = new LogoSource(single).Images.Single();
            byte[] ico = [0, 0, 1, 0, 2, 0, 2, 2, 0, 0, 1, 0, 24, 0, 64, 0, 0, 0, 38, 0, 0, 0, 16, 16, 0, 0, 1, 0, 32, 0, (byte)png.Length, 0, 0, 0, 102, 0, 0, 0, .. bitmap, .. png];
            var project = New("v4");
            project.AppLogo = new LogoSource(ico);
            project.Save(null, false);

            var images = AppDeployToolkitProject.Open(project.Path).AppLogo.Images;
            Assert.Equal(2, images.Count);
            Assert.Equal(png, images[0]);
            Assert.Equal(png, images[1]);
            Assert.Equal([png], new LogoSource(png).Images);
        }
    }
}
