/*
 * Tests MsiDatabaseManager, which holds one open MsiDatabase that GetDatabase returns until
 * CloseDatabase is called or another database is opened. Each test builds a small MSI with the
 * Windows Installer API, opens it through the manager, and checks reads, Save, transforms and
 * errors. Results are read back from the file through a separate Database. Dispose closes the
 * shared database, so the next test starts with none open.
 */
using System;
using System.IO;
using System.Linq;
using IWshRuntimeLibrary;
using Microsoft.Deployment.WindowsInstaller;
using SelraTix.Database;
using SelraTix.Database.Exceptions;
using Xunit;
using File = System.IO.File;
using Record = Microsoft.Deployment.WindowsInstaller.Record;

namespace Tests.SelraTixDatabase
{
    // SelraTix.Database: the open database that mrp applyTemplate and GarvoMex read, change, save and transform.
    public class MsiDatabaseTests : IDisposable
    {
        private const string ProductCode = "{6B6A3C1E-0E0B-4C49-9D7C-3C2D1E0F1A2B}";
        private readonly string dir = Path.Combine(Path.GetTempPath(), "sdb-" + Guid.NewGuid().ToString("N"));

        public MsiDatabaseTests() => Directory.CreateDirectory(dir);

        public void Dispose()
        {
            // Closed before the folder is deleted, so no handle from the manager remains on files
            // inside it.
            MsiDatabaseManager.CloseDatabase();
            Directory.Delete(dir, true);
        }

        private string F(string name) => Path.Combine(dir, name);

        private string NewMsi(string name)
        {
            // Create mode makes a new file, and nothing reaches the disk until Commit.
            using (var db = new Microsoft.Deployment.WindowsInstaller.Database(F(name), DatabaseOpenMode.Create))
            {
                db.Execute("CREATE TABLE `Property` (`Property` CHAR(72) NOT NULL, `Value` CHAR(0) NOT NULL LOCALIZABLE PRIMARY KEY `Property`)");
                db.Execute("CREATE TABLE `Icon` (`Name` CHAR(72) NOT NULL, `Data` OBJECT NOT NULL PRIMARY KEY `Name`)");
                foreach (var p in new[] { "ProductName=Selra App", "ProductVersion=1.0.0", "ProductCode=" + ProductCode, "ARPPRODUCTICON=app.ico" })
                {
                    // Each pair splits on '=' into two fields in column order. None of the values
                    // contains '=', so every pair splits cleanly.
                    db.Execute("INSERT INTO `Property` (`Property`, `Value`) VALUES (?, ?)", new Record(p.Split('=')));
                }
                // A four-byte stream that the open test checks by its length.
                db.Execute("INSERT INTO `Icon` (`Name`, `Data`) VALUES (?, ?)", new Record("app.ico", new MemoryStream(new byte[] { 0, 0, 1, 0 })));
                // The template has the form "platform;languages", and the manager reports the part
                // before ';' as the platform.
                db.SummaryInfo.Template = "x64;1033";
                db.Commit();
            }
            return F(name);
        }

        /// <summary>
        /// With the null-conditional operator, a missing property yields null instead of throwing.
        /// </summary>
        private static string Property(string name) => MsiDatabaseManager.GetDatabase().FindTable("Property")
            .FindRows().Where("Property", name).GetSingleResult()?["Value"].ValueAsString();

        /// <summary>
        /// The change runs as SQL on the underlying Windows Installer Database, not through the
        /// wrapper's own methods.
        /// </summary>
        private static void SetProperty(string name, string value) => MsiDatabaseManager.GetDatabase().Database
            .Execute("UPDATE `Property` SET `Value` = ? WHERE `Property` = ?", new Record(value, name));

        /// <summary>
        /// Opens the file apart from the manager and joins the sorted rows as
        /// Property|Value|Property|Value.
        /// </summary>
        private static string Properties(string msi)
        {
            using (var db = new Microsoft.Deployment.WindowsInstaller.Database(msi))
            {
                return string.Join("|", db.ExecuteStringQuery("SELECT `Property`, `Value` FROM `Property` ORDER BY `Property`"));
            }
        }

        [Fact]
        public void OpenDatabaseReadsPropertiesIconAndPlatform()
        {
            MsiDatabaseManager.OpenDatabase(NewMsi("app.msi"));
            // "Missing" has no row, so its entry is null.
            Assert.Equal(new[] { "Selra App", "1.0.0", ProductCode, null }, new[] { "ProductName", "ProductVersion", "ProductCode", "Missing" }.Select(Property));
            MsiDatabase db = MsiDatabaseManager.GetDatabase();
            Assert.Equal("x64", db.SummaryInfo.Platform);
            Assert.False(db.IsMsp);
            Assert.Null(db.FindTable("MsiPatchMetadata"));
            var icon = (Stream)db.FindTable("Icon").FindRows().Where("Name", "app.ico").GetSingleResult()["Data"].Value;
            Assert.Equal(4, icon.Length);
            MsiDatabaseManager.CloseDatabase();
            Assert.False(MsiDatabaseManager.IsDatabaseOpened());
        }

        [Fact]
        public void SaveWritesTheChangedPropertyIntoTheMsi()
        {
            string msi = NewMsi("app.msi");
            MsiDatabaseManager.OpenDatabase(msi);
            // A freshly opened database has no pending changes. The update creates one, yet the
            // file keeps 1.0.0 until Save.
            Assert.False(MsiDatabaseManager.GetDatabase().HasPendingChanges);
            SetProperty("ProductVersion", "2.0.0");
            Assert.True(MsiDatabaseManager.GetDatabase().HasPendingChanges);
            Assert.Contains("ProductVersion|1.0.0", Properties(msi));
            MsiDatabaseManager.GetDatabase().Save();
            Assert.False(MsiDatabaseManager.GetDatabase().HasPendingChanges);
            MsiDatabaseManager.CloseDatabase();
            Assert.Contains("ProductVersion|2.0.0", Properties(msi));
        }

        [Fact]
        public void NewTransformHoldsTheChangesAndTurnsACopyIntoTheChangedMsi()
        {
            // The copy receives the changes directly, while the original receives the same changes
            // with a transform started, so the MST records their difference.
            string msi = NewMsi("app.msi"), changed = F("changed.msi"), mst = F("app.mst");
            File.Copy(msi, changed);
            foreach (string path in new[] { changed, msi })
            {
                MsiDatabaseManager.OpenDatabase(path);
                if (path == msi)
                {
                    // For the original only, a transform is created before the changes, and Save
                    // records them in app.mst. The original file keeps its values, as the next
                    // assertion shows.
                    MsiDatabaseManager.GetDatabase().CreateNewTransform(mst, true);
                }
                SetProperty("ProductName", "Selra App (patched)");
                MsiDatabaseManager.GetDatabase().Database.Execute("INSERT INTO `Property` (`Property`, `Value`) VALUES (?, ?)", new Record("ALLUSERS", "1"));
                MsiDatabaseManager.GetDatabase().Save();
                MsiDatabaseManager.CloseDatabase();
            }
            string original = Properties(msi);
            // The trailing '|' separates the unchanged name from "Selra App (patched)".
            Assert.Contains("ProductName|Selra App|", original);

            // Opened over its MSI as GarvoMex does (errors suppressed), then as mrp applyTemplate does: applied, changed, saved into the MST.
            MsiDatabaseManager.OpenDatabase(msi);
            // Applied with false, the transformed rows must match the changed copy row for row.
            MsiDatabaseManager.GetDatabase().ApplyTransform(mst, false);
            Assert.Equal(Properties(changed), string.Join("|", MsiDatabaseManager.GetDatabase().Database.ExecuteStringQuery("SELECT `Property`, `Value` FROM `Property` ORDER BY `Property`")));
            // Opening again replaces the current database without an explicit close.
            MsiDatabaseManager.OpenDatabase(msi);
            MsiDatabaseManager.GetDatabase().ApplyTransform(mst, true);
            // After applying with true, this change is saved into the MST; the MSI itself keeps
            // its original values.
            SetProperty("ProductVersion", "3.0.0");
            MsiDatabaseManager.GetDatabase().Save();
            MsiDatabaseManager.OpenDatabase(msi);
            MsiDatabaseManager.GetDatabase().ApplyTransform(mst, true);
            // Applied again to a fresh open, the MST now also carries ProductVersion 3.0.0.
            Assert.Equal(new[] { "Selra App (patched)", "3.0.0", "1" }, new[] { "ProductName", "ProductVersion", "ALLUSERS" }.Select(Property));
            Assert.Equal(original, Properties(msi));
            Assert.Throws<DatabaseException>(() => MsiDatabaseManager.GetDatabase().ApplyTransform(mst, true)); // ALLUSERS is there now
        }

        [Theory]
        [InlineData("missing")]
        [InlineData("not an msi")]
        [InlineData("bad column")]
        [InlineData("none open")]
        public void DatabaseFailuresAreDatabaseExceptions(string failure)
        {
            File.WriteAllText(F("text.msi"), "not an MSI");
            // Four failures: a missing file, a file that is not an MSI, a Where on a column the
            // Property table lacks, and GetDatabase with nothing open. Each must surface as
            // DatabaseException.
            Action action = failure == "missing" ? () => MsiDatabaseManager.OpenDatabase(F("none.msi"))
                : failure == "not an msi" ? () => MsiDatabaseManager.OpenDatabase(F("text.msi"))
                : failure == "bad column" ? () => { MsiDatabaseManager.OpenDatabase(NewMsi("app.msi")); MsiDatabaseManager.GetDatabase().FindTable("Property").FindRows().Where("Name", "x").GetResults(); }
                : (Action)(() => MsiDatabaseManager.GetDatabase());
            Assert.Throws<DatabaseException>(action);
        }

        [Theory]
        [InlineData("advertised", "{90110409-6000-11D3-8CFE-0150048383C9} FollowTheWhiteRabbit {A7CD68DB-EF74-49C8-FBB2-A7C463B2AC24}")]
        [InlineData("plain", null)]
        [InlineData("missing", null)]
        [InlineData("text", null)]
        public void AdvertisedShortcutTargetComesFromTheDarwinDescriptor(string kind, string expected)
        {
            // Only a shortcut that carries a Darwin block yields a target. A plain shortcut, a
            // missing file and a non-shortcut file all give null.
            string lnk = F("app.lnk");
            if (kind == "text")
            {
                File.WriteAllText(lnk, "not a shortcut");
            }
            else if (kind != "missing")
            {
                var shortcut = (IWshShortcut)new WshShell().CreateShortcut(lnk);
                shortcut.TargetPath = @"C:\Program Files\Selra\app.exe";
                shortcut.Save();
            }
            if (kind == "advertised")
            {
                // ExtraData: a Darwin data block (ANSI and Unicode descriptor) before the terminal block.
                const string descriptor = "']gAVn-}f(ZXfeAR6.jiFollowTheWhiteRabbit>3w2x^IGfe?CxI5heAvk.";
                // The block holds its 0x314-byte size and its signature, then a 260-byte ANSI
                // field at offset 8 and a Unicode field at 268 (8 + 260). 268 + 520 = 788 = 0x314.
                byte[] link = File.ReadAllBytes(lnk), block = new byte[0x314];
                BitConverter.GetBytes(0x314).CopyTo(block, 0);
                BitConverter.GetBytes(0xA0000006).CopyTo(block, 4);
                System.Text.Encoding.ASCII.GetBytes(descriptor).CopyTo(block, 8);
                System.Text.Encoding.Unicode.GetBytes(descriptor).CopyTo(block, 268);
                // A saved link ends in a four-byte zero terminal block. It is dropped, the Darwin
                // block is appended, and a new zero terminal block follows.
                File.WriteAllBytes(lnk, link.Take(link.Length - 4).Concat(block).Concat(new byte[4]).ToArray());
            }
            Assert.Equal(expected, MsiDatabaseUtils.GetAdvertisedShortcutTarget(lnk));
        }
    }
}
