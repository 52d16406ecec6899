// Stand-in for Windows Installer's database API (msi.dll, under the names DTF gives it) on Debian's libmsi:
// the summary information stream of a package, on a LibmsiSummaryInfo.
using System;

namespace Microsoft.Deployment.WindowsInstaller
{
    public class SummaryInfo : InstallerHandle
    {
        // libmsi's LibmsiPropertyType.
        private const int TypeEmpty = 0;

        private readonly Database ownDatabase;

        /// <summary>The summary information of a package file; with enableWrite, Persist saves it to the file.</summary>
        public SummaryInfo(string packagePath, bool enableWrite)
            : this(new Database(packagePath, enableWrite ? DatabaseOpenMode.Transact : DatabaseOpenMode.ReadOnly), enableWrite ? 20 : 0)
        {
            ownDatabase = Database;
        }

        internal SummaryInfo(Database db, int updateCount) : base(Open(db, updateCount), "libmsi_summary_info_new")
        {
            Database = db;
        }

        private Database Database { get; }

        public short CodePage
        {
            get { return (short)GetInt(1); }
            set { SetInt(1, value); }
        }

        public string Title
        {
            get { return GetString(2); }
            set { SetString(2, value); }
        }

        public string Subject
        {
            get { return GetString(3); }
            set { SetString(3, value); }
        }

        public string Author
        {
            get { return GetString(4); }
            set { SetString(4, value); }
        }

        public string Keywords
        {
            get { return GetString(5); }
            set { SetString(5, value); }
        }

        public string Comments
        {
            get { return GetString(6); }
            set { SetString(6, value); }
        }

        /// <summary>Platform and language, such as "x64;1033".</summary>
        public string Template
        {
            get { return GetString(7); }
            set { SetString(7, value); }
        }

        public string LastSavedBy
        {
            get { return GetString(8); }
            set { SetString(8, value); }
        }

        /// <summary>The package code (for a transform: the product codes and versions it applies between).</summary>
        public string RevisionNumber
        {
            get { return GetString(9); }
            set { SetString(9, value); }
        }

        public DateTime LastPrintTime
        {
            get { return GetTime(11); }
            set { SetTime(11, value); }
        }

        public DateTime CreateTime
        {
            get { return GetTime(12); }
            set { SetTime(12, value); }
        }

        public DateTime LastSaveTime
        {
            get { return GetTime(13); }
            set { SetTime(13, value); }
        }

        /// <summary>The minimum installer version (200 for 64-bit packages).</summary>
        public int PageCount
        {
            get { return GetInt(14); }
            set { SetInt(14, value); }
        }

        /// <summary>The source image type (bit 1: compressed).</summary>
        public int WordCount
        {
            get { return GetInt(15); }
            set { SetInt(15, value); }
        }

        /// <summary>For a transform: validation flags in the upper word, suppressed error conditions in the lower.</summary>
        public int CharacterCount
        {
            get { return GetInt(16); }
            set { SetInt(16, value); }
        }

        public string CreatingApp
        {
            get { return GetString(18); }
            set { SetString(18, value); }
        }

        public int Security
        {
            get { return GetInt(19); }
            set { SetInt(19, value); }
        }

        /// <summary>Writes the properties to the package (for a database's own summary, with its next Commit).</summary>
        public void Persist()
        {
            NativeMethods.libmsi_summary_info_persist(Handle, out IntPtr error);
            NativeMethods.Check(error, "SummaryInfo.Persist");
            ownDatabase?.Commit();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                ownDatabase?.Dispose();
            }
        }

        private static IntPtr Open(Database db, int updateCount)
        {
            IntPtr si = NativeMethods.libmsi_summary_info_new(db.Handle, (uint)updateCount, out IntPtr error);
            NativeMethods.Check(error, "SummaryInfo " + db.FilePath);
            return si;
        }

        private bool IsEmpty(int property)
        {
            int type = NativeMethods.libmsi_summary_info_get_property_type(Handle, property, out IntPtr error);
            NativeMethods.Check(error, "SummaryInfo property " + property);
            return type == TypeEmpty;
        }

        private string GetString(int property)
        {
            if (IsEmpty(property))
            {
                return string.Empty;
            }
            IntPtr value = NativeMethods.libmsi_summary_info_get_string(Handle, property, out IntPtr error);
            NativeMethods.Check(error, "SummaryInfo property " + property);
            return NativeMethods.FromUtf8(value) ?? string.Empty;
        }

        private void SetString(int property, string value)
        {
            NativeMethods.libmsi_summary_info_set_string(Handle, property, NativeMethods.Utf8(value ?? string.Empty), out IntPtr error);
            NativeMethods.Check(error, "SummaryInfo property " + property);
        }

        private int GetInt(int property)
        {
            if (IsEmpty(property))
            {
                return 0;
            }
            int value = NativeMethods.libmsi_summary_info_get_int(Handle, property, out IntPtr error);
            NativeMethods.Check(error, "SummaryInfo property " + property);
            return value;
        }

        private void SetInt(int property, int value)
        {
            NativeMethods.libmsi_summary_info_set_int(Handle, property, value, out IntPtr error);
            NativeMethods.Check(error, "SummaryInfo property " + property);
        }

        private DateTime GetTime(int property)
        {
            if (IsEmpty(property))
            {
                return DateTime.MinValue;
            }
            ulong value = NativeMethods.libmsi_summary_info_get_filetime(Handle, property, out IntPtr error);
            NativeMethods.Check(error, "SummaryInfo property " + property);
            return DateTime.FromFileTime((long)value);
        }

        private void SetTime(int property, DateTime value)
        {
            NativeMethods.libmsi_summary_info_set_filetime(Handle, property, (ulong)value.ToFileTime(), out IntPtr error);
            NativeMethods.Check(error, "SummaryInfo property " + property);
        }
    }
}
