/*
 * Tests the Database, View, Record and SummaryInfo types from
 * Microsoft.Deployment.WindowsInstaller on MSI files in a fresh temp folder. NewMsi creates
 * Property with a localizable value, Binary with a stream column, and T with short and long
 * columns. It commits sample rows that include a non-ASCII value, a negative short and a null.
 * Dump renders each table's create statement and its sorted rows, with blobs as Base64, so two
 * databases compare as one string.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Deployment.WindowsInstaller;
using Xunit;
using Record = Microsoft.Deployment.WindowsInstaller.Record;

namespace Tests.WindowsInstaller
{
    // The database part of the Windows Installer stand-in, on libmsi: what the MSI builder and editor rest on.
    public class DatabaseTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "msidb-" + Guid.NewGuid().ToString("N"));

        public DatabaseTests() => Directory.CreateDirectory(dir);

        public void Dispose() => Directory.Delete(dir, true);

        private string NewMsi(string name)
        {
            string path = Path.Combine(dir, name);
            using (Database db = new Database(path, DatabaseOpenMode.Create))
            {
                db.Execute("CREATE TABLE `Property` (`Property` CHAR(72) NOT NULL, `Value` CHAR(0) NOT NULL LOCALIZABLE PRIMARY KEY `Property`)");
                db.Execute("CREATE TABLE `Binary` (`Name` CHAR(72) NOT NULL, `Data` OBJECT NOT NULL PRIMARY KEY `Name`)");
                db.Execute("CREATE TABLE `T` (`K` CHAR(72) NOT NULL, `S` SHORT, `L` LONG NOT NULL PRIMARY KEY `K`)");
                foreach (string[] p in new[] { new[] { "ProductName", "Prödukt" }, new[] { "ProductVersion", "1.0" }, new[] { "Gone", "x" } })
                {
                    // The ? markers bind in order to the record fields, so the value containing ö
                    // needs no quoting in the SQL.
                    db.Execute("INSERT INTO `Property` (`Property`, `Value`) VALUES (?, ?)", new Record(p[0], p[1]));
                }
                db.Execute("INSERT INTO `Binary` (`Name`, `Data`) VALUES (?, ?)", new Record("Ca.dll", new MemoryStream(new byte[] { 1, 2, 3 })));
                db.Execute("INSERT INTO `T` (`K`, `S`, `L`) VALUES (?, ?, ?)", new Record("a", (short)-5, 100000));
                // A null field leaves the nullable S column empty, and it reads back as null.
                db.Execute("INSERT INTO `T` (`K`, `S`, `L`) VALUES (?, ?, ?)", new Record("b", null, 2));
                db.Commit();
            }
            return path;
        }

        // Every row of every table, as text, to compare two databases.
        private static string Dump(Database db) => string.Join("\n", db.Tables.OrderBy(t => t.Name).Select(t =>
        {
            using (View view = db.OpenView("SELECT * FROM `" + t.Name + "`"))
            {
                view.Execute();
                // Record fields are 1-based, hence the range runs from 1 to FieldCount.
                return t.SqlCreateString + "\n" + string.Join("\n", view.Select(r => string.Join("|", Enumerable.Range(1, r.FieldCount)
                    .Select(i => r[i] is MemoryStream m ? Convert.ToBase64String(m.ToArray()) : r[i]))).OrderBy(s => s));
            }
        }));

        [Fact]
        public void CreatedTablesHoldTheInsertedRows()
        {
            string path = NewMsi("new.msi");
            using (Database db = new Database(path, DatabaseOpenMode.Transact))
            {
                // This insert is never committed, so disposing the Transact database discards it
                // and the later read sees only a and b.
                db.Execute("INSERT INTO `T` (`K`, `L`) VALUES ('uncommitted', 1)");
            }
            using (Database db = new Database(path))
            {
                // The short -5 comes back as an int, and b's S stays null.
                Assert.Equal(new object[] { "a", -5, 100000, "b", null, 2 }, db.ExecuteQuery("SELECT * FROM `T` ORDER BY `K`").Cast<object>());
                Assert.Equal("Prödukt", db.ExecuteScalar("SELECT `Value` FROM `Property` WHERE `Property` = '{0}'", "ProductName"));
                // s72 is the required CHAR(72), I2 the nullable SHORT and i4 the required LONG; an
                // upper-case letter marks a nullable column.
                Assert.Equal(new[] { "s72", "I2", "i4" }, db.Tables["T"].Columns.Select(c => c.ColumnDefinitionString));
                Assert.Equal(new[] { "K" }, db.Tables["T"].PrimaryKeys);
                Assert.Null(db.Tables["Missing"]);
                using (View view = db.OpenView("SELECT `Name`, `Data` FROM `Binary` WHERE `Name` = ?"))
                {
                    view.Execute(new Record("Ca.dll"));
                    using (Record rec = view.Fetch())
                    {
                        Assert.Equal(new byte[] { 1, 2, 3 }, ((MemoryStream)rec["Data"]).ToArray());
                        Assert.Equal("Ca.dll", rec.GetString("Name"));
                    }
                    // The query matches one row, so a second Fetch returns null.
                    Assert.Null(view.Fetch());
                }
            }
        }

        [Fact]
        public void ViewModifyChangesTheRowsOfItsTable()
        {
            string path = NewMsi("modify.msi");
            // Direct mode writes each Modify to the file without a Commit, which the reopened
            // database confirms.
            using (Database db = new Database(path, DatabaseOpenMode.Direct))
            using (View view = db.OpenView("SELECT * FROM `T` WHERE `K` = 'a'"))
            {
                view.Execute();
                Record rec = view.Fetch();
                rec["S"] = 7;
                // Update sets S to 7 on row a. Assign with key c then adds the row c,7. Insert of
                // c fails because that key now exists. Delete with key b removes b, leaving a,7
                // and c,7.
                view.Modify(ViewModifyMode.Update, rec);
                rec["K"] = "c";
                view.Modify(ViewModifyMode.Assign, rec);
                Assert.Throws<InstallerException>(() => view.Modify(ViewModifyMode.Insert, rec));
                rec["K"] = "b";
                view.Modify(ViewModifyMode.Delete, rec);
            }
            using (Database db = new Database(path))
            {
                // ExecuteStringQuery returns every field as text, so S comes back as "7".
                Assert.Equal(new[] { "a", "7", "c", "7" }, db.ExecuteStringQuery("SELECT `K`, `S` FROM `T` ORDER BY `K`"));
            }
        }

        [Fact]
        public void SummaryInfoRoundTrips()
        {
            string path = NewMsi("summary.msi");
            DateTime created = new DateTime(2024, 5, 6, 7, 8, 9);
            using (Database db = new Database(path, DatabaseOpenMode.Transact))
            {
                SummaryInfo si = db.SummaryInfo;
                si.Title = "Installation Database";
                si.Author = "Maker";
                si.Template = "x64;1033";
                si.RevisionNumber = "{11111111-2222-3333-4444-555555555555}";
                si.PageCount = 200;
                si.WordCount = 2;
                si.CreateTime = created;
                db.Commit();
            }
            using (SummaryInfo si = new SummaryInfo(path, false))
            {
                // Subject was never set, so it reads back as an empty string.
                Assert.Equal(new object[] { "Installation Database", "Maker", "x64;1033", "{11111111-2222-3333-4444-555555555555}", 200, 2, created, "" },
                    new object[] { si.Title, si.Author, si.Template, si.RevisionNumber, si.PageCount, si.WordCount, si.CreateTime, si.Subject });
            }
        }

        [Fact]
        public void GeneratedTransformTurnsACopyIntoTheChangedDatabase()
        {
            string original = NewMsi("base.msi"), changed = Path.Combine(dir, "changed.msi"), copy = Path.Combine(dir, "copy.msi"), mst = Path.Combine(dir, "t.mst");
            File.Copy(original, changed);
            File.Copy(original, copy);
            using (Database db = new Database(changed, DatabaseOpenMode.Transact))
            using (Database reference = new Database(original))
            {
                // The two databases still match, so no transform is reported, and the File.Exists
                // check below shows no file was written.
                Assert.False(db.GenerateTransform(reference, mst));
                db.Execute("UPDATE `Property` SET `Value` = ? WHERE `Property` = ?", new Record("Neü", "ProductName"));
                db.Execute("INSERT INTO `Property` (`Property`, `Value`) VALUES ('ProductCode', '{AAAAAAAA-1111-2222-3333-444444444444}')");
                db.Execute("DELETE FROM `Property` WHERE `Property` = 'Gone'");
                db.Execute("UPDATE `T` SET `S` = 3, `L` = -9 WHERE `K` = 'b'");
                db.Execute("UPDATE `Binary` SET `Data` = ? WHERE `Name` = 'Ca.dll'", new Record(new MemoryStream(new byte[] { 9, 8 })));
                // The changes include a new column and a new table with a stream, so the transform
                // must carry schema changes and blobs as well as row changes.
                db.Execute("ALTER TABLE `T` ADD `Extra` CHAR(20)");
                db.Execute("UPDATE `T` SET `Extra` = 'x' WHERE `K` = 'a'");
                db.Execute("CREATE TABLE `New` (`Id` SHORT NOT NULL, `Blob` OBJECT PRIMARY KEY `Id`)");
                db.Execute("INSERT INTO `New` (`Id`, `Blob`) VALUES (?, ?)", new Record(4, new MemoryStream(new byte[] { 4 })));
                Assert.False(File.Exists(mst));
                Assert.True(db.GenerateTransform(reference, mst));
                db.CreateTransformSummaryInfo(reference, mst, TransformErrors.UpdateMissingRow, TransformValidations.Product);
                db.Commit();
            }
            using (SummaryInfo si = new SummaryInfo(mst, false))
            {
                Assert.Equal(0x20010, si.CharacterCount);
                // The reference has no ProductCode, so its part is only 1.0. The changed part
                // carries the new code and 1.0, and the trailing part is empty because neither
                // database has an UpgradeCode.
                Assert.Equal("1.0;{AAAAAAAA-1111-2222-3333-444444444444}1.0;", si.RevisionNumber);
            }
            using (Database db = new Database(copy, DatabaseOpenMode.Transact))
            {
                db.ApplyTransform(mst);
                db.Commit();
                // A second application with no errors suppressed throws, because the rows it adds
                // or deletes are already in place.
                Assert.Throws<InstallerException>(() => db.ApplyTransform(mst, TransformErrors.None));
            }
            using (Database expected = new Database(changed))
            using (Database actual = new Database(copy))
            {
                // The transformed copy must dump identically to the changed database, including
                // blobs and the added column.
                Assert.Equal(Dump(expected), Dump(actual));
            }
        }

        [Theory]
        [InlineData("missing.msi", null, typeof(InstallerException))]
        [InlineData("text.msi", null, typeof(InstallerException))]
        [InlineData("ok.msi", "SELEC * FROM `T`", typeof(BadQuerySyntaxException))]
        [InlineData("ok.msi", "SELECT * FROM `Missing`", typeof(BadQuerySyntaxException))]
        [InlineData("ok.msi", "INSERT INTO `T` (`K`, `L`) VALUES ('a', 1)", typeof(InstallerException))]
        public void FailuresThrowInstallerExceptions(string file, string sql, Type expected)
        {
            // Only ok.msi is built. missing.msi never exists and text.msi holds plain text, so
            // both fail when opened.
            string path = file == "ok.msi" ? NewMsi(file) : Path.Combine(dir, file);
            if (file == "text.msi")
            {
                File.WriteAllText(path, "not a database");
            }
            // Record.Exception catches a throw from either opening or executing, so one assertion
            // covers both stages; the last case fails because key a is already in T.
            Exception e = Xunit.Record.Exception(() =>
            {
                using (Database db = new Database(path, DatabaseOpenMode.Transact))
                {
                    db.Execute(sql);
                }
            });
            Assert.IsType(expected, e);
        }
    }
}
