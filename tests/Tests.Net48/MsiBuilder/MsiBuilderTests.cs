using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using SelraTix.Commons;
using SelraTix.Database.Exceptions;
using SelraTix.Msi.Builder;
using SelraTix.Package;
using Xunit;
using Registry = SelraTix.Package.Registry;

namespace Tests.MsiBuild
{
    // MsiBuilder.Build as mrp build and BriroVex call it, read back through the database stand-in and msiextract.
    public class MsiBuilderTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "msib-" + Guid.NewGuid().ToString("N"));

        public MsiBuilderTests() => Directory.CreateDirectory(dir);

        public void Dispose() => Directory.Delete(dir, true);

        private FileSystemEntry Source(string name, string target, int size)
        {
            string path = Path.Combine(dir, "src", name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, Enumerable.Range(0, size).Select(i => (byte)(i * name.Length)).ToArray());
            return new FileSystemEntry { SourcePath = path, TargetPath = target };
        }

        private MsiPackage Package(string cabName, long cabSize) => new MsiPackage
        {
            FileSystemEntries = new List<FileSystemEntry>
            {
                Source("app.exe", @"C:\Program Files\Vendor\App\app.exe", 100),
                Source("Read Me.txt", @"C:\Program Files\Vendor\App\Read Me.txt", 100),
                Source("config.ini", @"C:\ProgramData\Vendor\config.ini", 100),
            },
            OutputDirectory = Path.Combine(dir, "out"),
            OutputFileName = "App.msi",
            TempDirectory = Path.Combine(dir, "tmp"),
            CabName = cabName,
            CabSizeInBytes = cabSize,
            Platform = Platform.X64,
            CompressionLevel = CompressionLevel.Normal,
        };

        private static List<string> Rows(Database db, string sql) =>
            db.ExecuteQuery(sql).Cast<object>().Select((v, i) => (v, i)).GroupBy(x => x.i / db.OpenView(sql).Columns.Count)
                .Select(g => string.Join(";", g.Select(x => x.v))).OrderBy(r => r, StringComparer.Ordinal).ToList();

        // The files msiextract takes out of the MSI's cabinets, each compared with its source.
        private int AssertExtracted(string msi)
        {
            string outDir = Path.Combine(dir, "x");
            var process = Process.Start(new ProcessStartInfo("msiextract", $"-C \"{outDir}\" \"{msi}\"") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            string[] listing = process.StandardOutput.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            process.WaitForExit();
            Assert.All(listing, f => Assert.Equal(File.ReadAllBytes(Path.Combine(dir, "src", Path.GetFileName(f))), File.ReadAllBytes(Path.Combine(outDir, f))));
            return listing.Length;
        }

        [Fact]
        public void BuildWritesTablesRegistryIconAndEmbeddedCab()
        {
            var package = Package("#Disk.cab", 0);
            package.PackageName = "Vendor App";
            package.Version = "2.1.0";
            package.Publisher = "Vendor";
            string ico = Path.Combine(dir, "app.ico");
            File.WriteAllBytes(ico, Convert.FromBase64String("AAABAAEAAQEAAAEAIAAwAAAAFgAAACgAAAABAAAAAgAAAAEAIAAAAAAACAAAAAAAAAAAAAAAAAAAAAAAAAAAAP//AAAAAA=="));
            package.Icon = IconSource.FromIcon(new Icon(ico));
            const string Key = @"HKEY_LOCAL_MACHINE\SOFTWARE\Vendor\App";
            package.Registries = new List<Registry>
            {
                new Registry { Key = Key, Name = "S", Type = RegistryType.String, Value = "#1 [x]" },
                new Registry { Key = Key, Name = "", Type = RegistryType.String, Value = "default" },
                new Registry { Key = Key, Name = "E", Type = new RegistryType(RegistryValueKind.ExpandString), Value = "%TEMP%" },
                new Registry { Key = Key, Name = "D", Type = new RegistryType(RegistryValueKind.DWord), Value = -1 },
                new Registry { Key = Key, Name = "Q", Type = new RegistryType(RegistryValueKind.QWord), Value = 258L },
                new Registry { Key = Key, Name = "M", Type = new RegistryType(RegistryValueKind.MultiString), Value = new[] { "a", "b" } },
                new Registry { Key = Key, Name = "B", Type = new RegistryType(RegistryValueKind.Binary), Value = new byte[] { 1, 0xAB } },
                new Registry { Key = @"HKEY_CURRENT_USER\Software\Vendor\Empty", Type = RegistryType.String },
            };
            var messages = new List<string>();
            var settings = new MsiBuildSettings { ProgressCallback = new ProgressCallback(p => messages.Add(p.Message)), HandleFileImportErrorsCallback = e => true };

            Assert.Equal(BuildResult.Successful, new MsiBuilder().Build(package, settings));

            string msi = Path.Combine(dir, "out", "App.msi");
            using (var db = new Database(msi))
            {
                Assert.Equal(new[] { "ALLUSERS;1", "ARPPRODUCTICON;ProductIcon.ico", "Manufacturer;Vendor", "ProductLanguage;1033", "ProductName;Vendor App", "ProductVersion;2.1.0" },
                    Rows(db, "SELECT `Property`, `Value` FROM `Property` WHERE `Property` <> 'ProductCode' AND `Property` <> 'UpgradeCode'"));
                Assert.Equal(("x64;1033", 2), (db.SummaryInfo.Template, db.SummaryInfo.WordCount));
                var dirs = Rows(db, "SELECT `Directory`, `Directory_Parent`, `DefaultDir` FROM `Directory`").Select(r => r.Split(';')).ToDictionary(r => r[0]);
                string PathOf(string d) => d == "TARGETDIR" ? "" : PathOf(dirs[d][1]) + dirs[d][2].Split('|').Last() + "\\";
                Assert.Equal(new[] { @"CommonAppDataFolder\Vendor\config.ini;256", @"ProgramFiles64Folder\Vendor\App\app.exe;256", @"ProgramFiles64Folder\Vendor\App\README~1.TXT|Read Me.txt;256" },
                    Rows(db, "SELECT `Directory_`, `FileName`, `Component`.`Attributes` FROM `File`, `Component` WHERE `Component_` = `Component`")
                        .Select(r => r.Split(new[] { ';' }, 2)).Select(r => PathOf(r[0]) + r[1]).OrderBy(p => p));
                Assert.Equal(new[] { "1;3;#Disk.cab" }, Rows(db, "SELECT `DiskId`, `LastSequence`, `Cabinet` FROM `Media`"));
                Assert.Equal(new[]
                {
                    @"1;Software\Vendor\Empty;+;", @"2;SOFTWARE\Vendor\App;;default", @"2;SOFTWARE\Vendor\App;B;#x01AB", @"2;SOFTWARE\Vendor\App;D;#-1",
                    @"2;SOFTWARE\Vendor\App;E;#%%TEMP%", @"2;SOFTWARE\Vendor\App;M;[~]a[~]b[~]", @"2;SOFTWARE\Vendor\App;Q;#x0201000000000000",
                    @"2;SOFTWARE\Vendor\App;S;##1 [\[]x[\]]",
                }, Rows(db, "SELECT `Root`, `Key`, `Name`, `Value` FROM `Registry`"));
                Assert.Equal(new[] { 4000 }, db.ExecuteIntegerQuery("SELECT `Sequence` FROM `InstallExecuteSequence` WHERE `Action` = 'InstallFiles'"));
            }
            Assert.Contains("Building CAB Disk.cab...", messages);
            Assert.Equal(3, AssertExtracted(msi));
        }
    
        [Fact]
        public void AFolderEntryWithoutASourceIsAnEmptyFolderToCreate()
        {
            var package = Package("#Disk.cab", 0);
            package.FileSystemEntries.Add(new FileSystemEntry { TargetPath = @"C:\Program Files\Vendor\App\New Folder" });

            Assert.Equal(BuildResult.Successful, new MsiBuilder().Build(package, new MsiBuildSettings { HandleFileImportErrorsCallback = e => false }));

            using (var db = new Database(Path.Combine(dir, "out", "App.msi")))
            {
                Assert.Equal(new[] { "NEWFOL~1|New Folder" }, Rows(db, "SELECT `DefaultDir` FROM `Directory`, `CreateFolder` WHERE `Directory` = `Directory_`"));
            }
        }

        [Fact]
        public void AFileGoneBeforeItsCabinetIsPackedIsReportedMissing()
        {
            var package = Package("Disk.cab", 0);
            File.Delete(package.FileSystemEntries[1].SourcePath);
            string gone = package.FileSystemEntries[2].SourcePath;
            var settings = new MsiBuildSettings { HandleFileImportErrorsCallback = e => { File.Delete(gone); return true; } };

            Assert.Equal(new[] { gone }, Assert.Throws<CabBuildFilesNotFoundException>(() => new MsiBuilder().Build(package, settings)).MissingFiles);
        }

        [Theory]
        [InlineData("Disk.cab", 150, false, true, BuildResult.Successful, "1;1;Disk.cab|2;2;Disk2.cab|3;3;Disk3.cab", "Disk.cab|Disk2.cab|Disk3.cab", 3)]
        [InlineData("#Disk.cab", 0, true, true, BuildResult.Successful, "1;2;#Disk.cab", "", 2)]
        [InlineData("#Disk.cab", 0, true, false, BuildResult.CabBuildAborted, "1;2;#Disk.cab", "", 0)]
        [InlineData("", 0, false, true, BuildResult.Successful, "1;3;",
            "CommonAppDataFolder/Vendor/config.ini|ProgramFiles64Folder/Vendor/App/Read Me.txt|ProgramFiles64Folder/Vendor/App/app.exe", 0)]
        public void CabsGoInsideBesideSplitOrNoneAndUnreadableFilesAsTheCallbackSays(string cabName, long cabSize, bool missing, bool goOn,
            BuildResult result, string media, string beside, int extracted)
        {
            var package = Package(cabName, cabSize);
            package.CopySourcesToOutput = true;
            if (missing)
            {
                File.Delete(package.FileSystemEntries[1].SourcePath);
            }
            IReadOnlyCollection<FileImportError> errors = null;
            var settings = new MsiBuildSettings { HandleFileImportErrorsCallback = e => { errors = e; return goOn; } };

            Assert.Equal(result, new MsiBuilder().Build(package, settings));

            Assert.Equal(missing ? @"C:\Program Files\Vendor\App\Read Me.txt" : null, errors?.Single().TargetPath);
            string outDir = Path.Combine(dir, "out"), msi = Path.Combine(outDir, "App.msi");
            using (var db = new Database(msi))
            {
                Assert.Equal(media.Split('|'), Rows(db, "SELECT `DiskId`, `LastSequence`, `Cabinet` FROM `Media`"));
            }
            var besideFiles = Directory.GetFiles(outDir, "*", SearchOption.AllDirectories).Where(f => f != msi).Select(f => f.Substring(outDir.Length + 1)).OrderBy(f => f, StringComparer.Ordinal);
            Assert.Equal(beside, string.Join("|", besideFiles));
            Assert.Equal(extracted, AssertExtracted(msi));
            Assert.All(cabName == "" ? besideFiles : Enumerable.Empty<string>(), f => Assert.Equal(File.ReadAllBytes(Path.Combine(dir, "src", Path.GetFileName(f))), File.ReadAllBytes(Path.Combine(outDir, f))));
        }
    
        [Fact]
        public void RegFileHasTheValueOfEachKindAndTheKeysWithoutValues()
        {
            string reg = Path.Combine(dir, "app.reg");
            File.WriteAllText(reg, string.Join("\r\n", "Windows Registry Editor Version 5.00", "",
                @"[HKEY_LOCAL_MACHINE\SOFTWARE\Vendor]", @"@=""default""", @"""S""=""a \""q\"" \\ b""", @"""E""=hex(2):25,00,54,00,25,00,00,00",
                @"""D""=dword:ffffffff", @"""Q""=hex(b):02,01,00,00,00,00,00,00", @"""M""=hex(7):61,00,00,00,62,00,\", "  00,00,00,00",
                @"""B""=hex:01,ab", @"""Gone""=-", "", @"[HKEY_CURRENT_USER\Software\Vendor\Empty]", "", @"[-HKEY_CURRENT_USER\Software\Old]", ""), System.Text.Encoding.Unicode);

            var entries = new RegFile(reg).Entries.Values.Select(e => $"{e.Key}|{e.Name}|{e.Type.Kind}|"
                + (e.Value is string[] m ? string.Join(",", m) : e.Value is byte[] b ? BitConverter.ToString(b) : e.Value) + "|" + e.Value?.GetType().Name);

            Assert.Equal(new[]
            {
                @"HKEY_CURRENT_USER\Software\Vendor\Empty||String||", @"HKEY_LOCAL_MACHINE\SOFTWARE\Vendor|B|Binary|01-AB|Byte[]",
                @"HKEY_LOCAL_MACHINE\SOFTWARE\Vendor|D|DWord|-1|Int32", @"HKEY_LOCAL_MACHINE\SOFTWARE\Vendor|E|ExpandString|%T%|String",
                @"HKEY_LOCAL_MACHINE\SOFTWARE\Vendor|M|MultiString|a,b|String[]", @"HKEY_LOCAL_MACHINE\SOFTWARE\Vendor|Q|QWord|258|Int64",
                @"HKEY_LOCAL_MACHINE\SOFTWARE\Vendor|S|String|a ""q"" \ b|String", @"HKEY_LOCAL_MACHINE\SOFTWARE\Vendor||String|default|String",
            }, entries.OrderBy(e => e, StringComparer.Ordinal));
        }
    }
}
