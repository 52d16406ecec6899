using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using BriroVex.MsixValidation;
using CsvHelper;
using IWshRuntimeLibrary;
using Microsoft.Win32;
using SelraTix.Commons;
using SelraTix.Licensing;
using SelraTix.Msi.Builder;
using SelraTix.Package;
using Tests.BriroVex;
using Xunit;

namespace Tests.MsixValidation
{
    /// <summary>
    /// The maker's rules can't be had (signed and obfuscated), so the validation runs here on rules
    /// each test builds; the licence is set behind its check.
    /// </summary>
    [Collection("BriroVex")]
    public class MsixValidationTests
    {
        private const string ProText = "Available only with professional license";
        private const string Classes = @"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\";
        private const string Service = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\FooDrv";
        private static readonly string Dir = Path.Combine(BriroVexEnv.Dir, "msix");
        private static readonly string Zero = Guid.Empty.ToString("B").ToUpperInvariant();

        private static readonly MsixValidationRule[] Rules =
        {
            Rule("file", @"[\\/]Drivers$", r => r.MatchOnlyDir = true),
            Rule("registry", @"\\Services\\FooDrv$", r => r.MatchKeyOnce = true),
            Rule("registry", @"\\shell\\[^\\]+\\command$", r => r.MatchOnlyIfMultipleKeys = true),
            Rule("registry", @"\\Run$", r => { r.Name = "^Foo"; r.DisplayRegistryName = true; }),
            Rule("shortcutArg", @"\.lnk$"),
            Rule("shortcutWKDir", @"\.lnk$"),
        };

        [Fact]
        public void RulesCannotBeLoadedHereSoValidationIsNotExecuted()
        {
            var rules = new MsixValidationService().LoadRules().Result;

            Assert.Equal("Application failed to download latest MSIX validation rules from remote server and load local validations file. Validation will not be executed.", rules.Error);
            Assert.Null(rules.Rules);
        }

        [Fact]
        public void EachRuleFindsItsIncompatibilitiesInTheDiffAndTheCsvListsThem()
        {
            SetLicense(LicenseEdition.Pro);
            var (files, registries) = Diff();

            var results = new MsixValidationService().Validate(files, registries, new MsixValidationRules { Rules = Rules.ToList() });

            Assert.Equal(new[]
            {
                ("file", "file rule", Path.Combine(Dir, "App", "Drivers")),
                ("registry", "registry rule", Service),
                ("registry", "registry rule", Classes + "Foo.File"),
                ("registry", "registry rule", Classes + @"Run|FooAgent"),
                ("shortcutArg", "shortcutArg rule Target:\"" + Zero + " Main " + Zero + "\" Arguments: \"/adv\"", Path.Combine(Dir, "Advertised.lnk")),
                ("shortcutArg", "shortcutArg rule Target:\"C:\\App\\app.exe\" Arguments: \"/silent\"", Path.Combine(Dir, "Args.lnk")),
                ("shortcutWKDir", "shortcutWKDir rule Working Directory:\"C:\\App\"", Path.Combine(Dir, "WorkDir.lnk")),
            }, results.Select(r => (r.Type, r.Description, r.Path)));

            // mrp msixValidate writes the findings so (MsixValidateCommand).
            var csv = Path.Combine(Dir, "results.csv");
            using (var streamWriter = new StreamWriter(csv))
            using (var csvWriter = new CsvWriter(streamWriter, CultureInfo.InvariantCulture, false))
            {
                csvWriter.WriteRecords(results);
            }
            var lines = System.IO.File.ReadAllLines(csv);
            Assert.Equal("Type,Description,Path,Url", lines[0]);
            Assert.Equal("shortcutArg,\"shortcutArg rule Target:\"\"C:\\App\\app.exe\"\" Arguments: \"\"/silent\"\"\"," + Path.Combine(Dir, "Args.lnk") + ",https://docs.example/shortcutArg", lines[6]);
            Assert.Equal(results.Count + 1, lines.Length);
        }

        [Fact]
        public void WithoutProLicenseTheSameFindingsHideTheirPaths()
        {
            var (files, registries) = Diff();
            var rules = new MsixValidationRules { Rules = Rules.ToList() };
            SetLicense(LicenseEdition.Pro);
            var pro = new MsixValidationService().Validate(files, registries, rules);

            SetLicense(null);
            var results = new MsixValidationService().Validate(files, registries, rules);

            Assert.Equal(pro.Select(r => (r.Type, r.Description, ProText)), results.Select(r => (r.Type, r.Description, r.Path)));
        }

        private static MsixValidationRule Rule(string regexType, string path, Action<MsixValidationRule> set = null)
        {
            var rule = new MsixValidationRule { Type = regexType, RegexType = regexType, Path = path, Description = regexType + " rule", Url = "https://docs.example/" + regexType };
            set?.Invoke(rule);
            return rule;
        }

        private static (List<string> Files, List<RegistryImportItem> Registries) Diff()
        {
            Directory.CreateDirectory(Path.Combine(Dir, "App", "Drivers"));
            Directory.CreateDirectory(Path.Combine(Dir, "Lib"));
            System.IO.File.WriteAllText(Path.Combine(Dir, "Lib", "Drivers"), "a file");
            System.IO.File.WriteAllText(Path.Combine(Dir, "Broken.lnk"), "not a shortcut");
            // Advertised: its Darwin descriptor names product, feature and component (all-zero GUIDs).
            // The WSH stand-in, like WSH, can't read a shortcut without the shell link CLSID.
            Shortcut("Unreadable.lnk", "/x", @"C:\X", true, true);
            Shortcut("Advertised.lnk", "/adv", null, true);
            Shortcut("Args.lnk", "/silent", null);
            Shortcut("WorkDir.lnk", null, @"C:\App");
            Shortcut("Plain.lnk", null, null);
            var files = new[] { @"App\Drivers", @"Lib\Drivers", "Broken.lnk", "Unreadable.lnk", "Advertised.lnk", "Args.lnk", "WorkDir.lnk", "Plain.lnk" }.Select(f => Path.Combine(Dir, f.Replace('\\', Path.DirectorySeparatorChar))).ToList();

            var registries = new List<RegistryImportItem>
            {
                Reg(Service, "Start", 2), Reg(Service, "Type", 1), Reg(Service, "ImagePath", @"C:\App\foo.sys"),
                // Two verbs of one ProgID, and one verb with two values of another.
                Reg(Classes + @"Foo.File\shell\open\command", null, "app.exe %1"), Reg(Classes + @"Foo.File\shell\print\command", null, "app.exe /p %1"),
                Reg(Classes + @"Bar.File\shell\open\command", null, "app.exe %1"), Reg(Classes + @"Bar.File\shell\open\command", "DelegateExecute", "{0}"),
                Reg(Classes + "Run", "FooAgent", "agent.exe"), Reg(Classes + "Run", "Other", "other.exe"),
            };
            return (files, registries);
        }

        private static void Shortcut(string name, string arguments, string workingDirectory, bool advertised = false, bool unreadable = false)
        {
            var path = Path.Combine(Dir, name);
            System.IO.File.Delete(path);
            var shortcut = (IWshShortcut)new WshShell().CreateShortcut(path);
            shortcut.TargetPath = @"C:\App\app.exe";
            shortcut.Arguments = arguments;
            shortcut.WorkingDirectory = workingDirectory;
            shortcut.Save();
            if (advertised)
            {
                // EXP_DARWIN_LINK extra data block (MS-SHLLINK 2.5.3) before the terminal block.
                var data = System.IO.File.ReadAllBytes(path).ToList();
                var block = new byte[0x314];
                BitConverter.GetBytes(0x314).CopyTo(block, 0);
                BitConverter.GetBytes(unchecked((int)0xA0000006)).CopyTo(block, 4);
                Encoding.ASCII.GetBytes(new string('!', 20) + "Main>" + new string('!', 20)).CopyTo(block, 8);
                data.InsertRange(data.Count - 4, block);
                for (int i = 4; unreadable && i < 20; i++) data[i] = 0;
                System.IO.File.WriteAllBytes(path, data.ToArray());
            }
        }

        private static RegistryImportItem Reg(string key, string name, object value)
        {
            return new RegistryImportItem { Key = key, Name = name, Value = value, Type = new RegistryType(value is int ? RegistryValueKind.DWord : RegistryValueKind.String) };
        }

        /// <summary>
        /// A licence of the given edition (none for null) as if LicenseManager had validated it: no key
        /// can be made for the placeholder certificate, so the test starts behind the check.
        /// </summary>
        private static void SetLicense(LicenseEdition? edition)
        {
            var manager = new LicenseManager("BriroVex", new Version(1, 0), "SelraTix.cer");
            var validated = edition == null ? null : new LicenseValidationResult(new License { Edition = edition.Value }, LicenseStatus.VALID, string.Empty, string.Empty);
            typeof(LicenseManager).GetField("_lastSuccessfulValidationAttempt", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, validated);
            DependencyManager.Register(() => manager);
        }
    }
}
