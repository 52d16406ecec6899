/*
 * Runs ApplyTemplateCommand against a small MSI built for each test. Templates come from an app
 * folder and a user folder that the constructor registers through DependencyManager. Without
 * -MstPath the template rows change the MSI itself. With -MstPath the MSI stays as it was and the
 * changes go into a transform, which a later run adds to.
 */
using BriroVexCL;
using Microsoft.Deployment.WindowsInstaller;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Templates;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Templates
{
    // mrp applyTemplate behind the licence check: templates from the template folders applied to an MSI or into an MST.
    public class ApplyTemplateTests : IDisposable
    {
        /// <summary>
        /// These are the rows expected after Company: ProductName is replaced, ARPNOREPAIR is
        /// added, ARPHELPLINK is deleted, and b=5 joins a=1 in T. Ordinal sorting puts the
        /// upper-case names before a and b.
        /// </summary>
        private const string Changed = "ARPNOREPAIR=1|ProductName=Selra Pro|a=1|b=5";
        /// <summary>
        /// xUnit builds a new instance for each case, so every case gets its own folder, and
        /// Dispose removes it.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "tpl-" + Guid.NewGuid().ToString("N"));

        public ApplyTemplateTests()
        {
            Directory.CreateDirectory(Path.Combine(dir, "user"));
            Directory.CreateDirectory(Path.Combine(dir, "app"));
            // Company sits in the app folder while About and Same sit in the user folder, so
            // lookup by template name is exercised across both folders.
            File.WriteAllText(Path.Combine(dir, "app", "company.xml"), "<Template Name=\"Company\">"
                + "<Row Table=\"Property\"><Column Name=\"Property\" Value=\"ProductName\" /><Column Name=\"Value\" Value=\"Selra Pro\" /></Row>"
                + "<Row Table=\"Property\"><Column Name=\"Property\" Value=\"ARPNOREPAIR\" /><Column Name=\"Value\" Value=\"1\" /></Row>"
                + "<Row Table=\"Property\" Delete=\"true\"><Column Name=\"Property\" Value=\"ARPHELPLINK\" /></Row>"
                + "<Row Table=\"T\"><Column Name=\"K\" Value=\"b\" /><Column Name=\"L\" Value=\"5\" /></Row></Template>");
            File.WriteAllText(Path.Combine(dir, "user", "about.xml"), "<Template Name=\"About\"><Row Table=\"Property\">"
                + "<Column Name=\"Property\" Value=\"ARPURLINFOABOUT\" /><Column Name=\"Value\" Value=\"https://selra.example\" /></Row></Template>");
            // Same only sets a=1, a row the MSI already holds, so applying it yields no change.
            File.WriteAllText(Path.Combine(dir, "user", "same.xml"), "<Template Name=\"Same\"><Row Table=\"T\">"
                + "<Column Name=\"K\" Value=\"a\" /><Column Name=\"L\" Value=\"1\" /></Row></Template>");
            DependencyManager.Register(() => new TemplateManager(Path.Combine(dir, "app"), Path.Combine(dir, "user")));
        }

        public void Dispose()
        {
            // The database is closed first, because an MSI file that is still open cannot be
            // deleted.
            MsiDatabaseManager.CloseDatabase();
            Directory.Delete(dir, true);
        }

        private string Msi()
        {
            string path = Path.Combine(dir, "a.msi");
            using (var db = new Microsoft.Deployment.WindowsInstaller.Database(path, DatabaseOpenMode.Create))
            {
                db.Execute("CREATE TABLE `Property` (`Property` CHAR(72) NOT NULL, `Value` CHAR(0) NOT NULL PRIMARY KEY `Property`)");
                db.Execute("CREATE TABLE `T` (`K` CHAR(72) NOT NULL, `L` LONG PRIMARY KEY `K`)");
                db.Execute("INSERT INTO `Property` (`Property`, `Value`) VALUES ('ProductName', 'Selra')");
                db.Execute("INSERT INTO `Property` (`Property`, `Value`) VALUES ('ARPHELPLINK', 'https://help.example')");
                db.Execute("INSERT INTO `T` (`K`, `L`) VALUES ('a', 1)");
                db.Commit();
            }
            return path;
        }

        // The rows of the MSI (of a copy with the transform applied, when there is one), as key=value.
        private string Rows(string msi, string mst = null)
        {
            if (mst != null)
            {
                // The assignment inside the call switches msi to the copy path, so the transform
                // is never applied to the file under test.
                File.Copy(msi, msi = Path.Combine(dir, "copy.msi"), true);
            }
            using (var db = new Microsoft.Deployment.WindowsInstaller.Database(msi, DatabaseOpenMode.Transact))
            {
                if (mst != null)
                {
                    db.ApplyTransform(mst);
                }
                var rows = db.ExecuteQuery("SELECT `Property`, `Value` FROM `Property`").Cast<object>()
                    .Concat(db.ExecuteQuery("SELECT `K`, `L` FROM `T`").Cast<object>()).ToList();
                // Both queries return flat lists of fields, so pairs are rebuilt by index. For
                // example, the fields ProductName, Selra, a, 1 give ProductName=Selra and a=1.
                return string.Join("|", Enumerable.Range(0, rows.Count / 2).Select(i => rows[2 * i] + "=" + rows[2 * i + 1]).OrderBy(r => r, StringComparer.Ordinal));
            }
        }

        private static void ApplyTemplate(params string[] args)
        {
            new ApplyTemplateCommand().Execute(args);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("new.mst")]
        [InlineData("existing.mst")]
        public void TemplatesChangeTheMsiOrGoIntoTheMst(string mstName)
        {
            string msi = Msi(), mst = mstName == null ? null : Path.Combine(dir, mstName);
            string before = Rows(msi);
            var args = new[] { "applyTemplate", "Company", "-MsiPath", msi }.Concat(mst == null ? new string[0] : new[] { "-MstPath", mst });
            // About is applied into the same MST first, so the second run must extend that
            // transform, and its result also holds ARPURLINFOABOUT.
            if (mstName == "existing.mst")
            {
                ApplyTemplate(new[] { "applyTemplate", "About", "-MsiPath", msi, "-MstPath", mst });
            }

            ApplyTemplate(args.ToArray());

            if (mst == null)
            {
                Assert.Equal(Changed, Rows(msi));
            }
            else
            {
                Assert.Equal(before, Rows(msi));
                Assert.Equal(mstName == "new.mst" ? Changed : "ARPNOREPAIR=1|ARPURLINFOABOUT=https://selra.example|ProductName=Selra Pro|a=1|b=5", Rows(msi, mst));
            }
        }

        [Theory]
        [InlineData("Unknown", "Failed to locate template with name \"Unknown\"")]
        [InlineData("Same", "Failed to generate transform. No changes identified after applying templates")]
        public void UnknownOrIdleTemplatesAreRefused(string template, string error)
        {
            string msi = Msi(), mst = Path.Combine(dir, "new.mst");

            // Only the message is pinned, so the assertion accepts any exception type.
            var e = Assert.ThrowsAny<Exception>(() => ApplyTemplate(new[] { "applyTemplate", template, "-MsiPath", msi, "-MstPath", mst }));

            Assert.Equal(error, e.Message);
            // A refused run must leave no transform file behind.
            Assert.False(File.Exists(mst));
        }
    }
}
