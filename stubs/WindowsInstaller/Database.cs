// Stand-in for Windows Installer's database API (msi.dll, under the names DTF gives it) on Debian's libmsi:
// a database (.msi, or .msp read-only) on a LibmsiDatabase. Every writable mode opens it transacted, so
// nothing reaches the file before Commit (Direct and CreateDirect commit when they are closed, as msi.dll does).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Microsoft.Deployment.WindowsInstaller
{
    public partial class Database : InstallerHandle
    {
        private SummaryInfo summaryInfo;

        /// <summary>Opens an existing database read-only.</summary>
        public Database(string filePath) : this(filePath, DatabaseOpenMode.ReadOnly)
        {
        }

        public Database(string filePath, DatabaseOpenMode mode) : base(Open(filePath, mode, null), "libmsi_database_new")
        {
            FilePath = filePath;
            OpenMode = mode;
        }

        /// <summary>Opens a database whose changes are written to outputPath (the source stays as it is).</summary>
        public Database(string filePath, string outputPath)
            : base(Open(filePath, DatabaseOpenMode.Transact, outputPath), "libmsi_database_new")
        {
            FilePath = outputPath;
            OpenMode = DatabaseOpenMode.CreateDirect;
        }

        public string FilePath { get; }

        public DatabaseOpenMode OpenMode { get; }

        public bool IsReadOnly => NativeMethods.libmsi_database_is_readonly(Handle);

        public TableCollection Tables => new TableCollection(this);

        /// <summary>The summary information; changes to it are saved by Commit.</summary>
        public SummaryInfo SummaryInfo
        {
            get
            {
                if (summaryInfo == null || summaryInfo.IsClosed)
                {
                    summaryInfo = new SummaryInfo(this, IsReadOnly ? 0 : 20);
                }
                return summaryInfo;
            }
        }

        /// <summary>The code page of the database's strings (0 is neutral).</summary>
        public int CodePage
        {
            get
            {
                string tempFile = Path.GetTempFileName();
                try
                {
                    using (FileStream fs = new FileStream(tempFile, FileMode.Create, FileAccess.ReadWrite))
                    {
                        // FileStream's handle is a POSIX file descriptor on Mono and .NET on Linux.
                        NativeMethods.libmsi_database_export(Handle, NativeMethods.Utf8("_ForceCodepage"),
                            fs.SafeFileHandle.DangerousGetHandle().ToInt32(), out IntPtr error);
                        NativeMethods.Check(error, "export _ForceCodepage");
                    }
                    string line = File.ReadAllLines(tempFile).Skip(2).First();
                    return int.Parse(line.Split('\t')[0], CultureInfo.InvariantCulture);
                }
                finally
                {
                    File.Delete(tempFile);
                }
            }
        }

        public void Commit()
        {
            if (summaryInfo != null && !summaryInfo.IsClosed && !IsReadOnly)
            {
                summaryInfo.Persist();
            }
            NativeMethods.libmsi_database_commit(Handle, out IntPtr error);
            NativeMethods.Check(error, "Commit " + FilePath);
        }

        public bool IsTablePersistent(string table)
        {
            bool persistent = NativeMethods.libmsi_database_is_table_persistent(Handle, NativeMethods.Utf8(table), out IntPtr error);
            NativeMethods.Check(error, "IsTablePersistent " + table);
            return persistent;
        }

        /// <summary>Prepares a query; sqlFormat is formatted with args first (String.Format).</summary>
        public View OpenView(string sqlFormat, params object[] args)
        {
            return new View(this, Format(sqlFormat, args));
        }

        /// <summary>Runs a query that returns no rows; sqlFormat is formatted with args first (String.Format).</summary>
        public void Execute(string sqlFormat, params object[] args)
        {
            Execute(Format(sqlFormat, args), (Record)null);
        }

        /// <summary>Runs a query that returns no rows, with the record's fields for its ? parameters.</summary>
        public void Execute(string sql, Record record)
        {
            using (View view = OpenView(sql))
            {
                view.Execute(record);
            }
        }

        /// <summary>Every field of every row, in one list (String, Int32, Stream or null each).</summary>
        public IList ExecuteQuery(string sqlFormat, params object[] args) => ExecuteQuery(Format(sqlFormat, args), (Record)null);

        public IList ExecuteQuery(string sql, Record record) => Query(sql, record, (r, i) => r[i]).ToList();

        public IList<int> ExecuteIntegerQuery(string sqlFormat, params object[] args) => ExecuteIntegerQuery(Format(sqlFormat, args), (Record)null);

        public IList<int> ExecuteIntegerQuery(string sql, Record record) => Query(sql, record, (r, i) => r.GetInteger(i)).ToList();

        public IList<string> ExecuteStringQuery(string sqlFormat, params object[] args) => ExecuteStringQuery(Format(sqlFormat, args), (Record)null);

        public IList<string> ExecuteStringQuery(string sql, Record record) => Query(sql, record, (r, i) => r.GetString(i)).ToList();

        /// <summary>The first field of the first row; throws when there is no row.</summary>
        public object ExecuteScalar(string sqlFormat, params object[] args) => ExecuteScalar(Format(sqlFormat, args), (Record)null);

        public object ExecuteScalar(string sql, Record record)
        {
            using (View view = OpenView(sql))
            {
                view.Execute(record);
                using (Record rec = view.Fetch())
                {
                    if (rec == null)
                    {
                        throw new InstallerException(259, "No rows: " + sql + " (error 259)");
                    }
                    return rec[1];
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !IsClosed)
            {
                if ((OpenMode == DatabaseOpenMode.Direct || OpenMode == DatabaseOpenMode.CreateDirect) && !IsReadOnly)
                {
                    Commit();
                }
                summaryInfo?.Dispose();
            }
            base.Dispose(disposing);
        }

        private static IntPtr Open(string path, DatabaseOpenMode mode, string persist)
        {
            bool create = mode == DatabaseOpenMode.Create || mode == DatabaseOpenMode.CreateDirect;
            if (!create && !File.Exists(path))
            {
                throw InstallerException.ExceptionFromReturnCode(110, "Cannot open database file " + path);
            }
            uint flags = mode == DatabaseOpenMode.ReadOnly && persist == null ? NativeMethods.DbReadOnly
                : NativeMethods.DbTransact | (create ? NativeMethods.DbCreate : 0);
            if (string.Equals(Path.GetExtension(path), ".msp", StringComparison.OrdinalIgnoreCase))
            {
                flags |= NativeMethods.DbPatch;
            }
            IntPtr db = NativeMethods.libmsi_database_new(NativeMethods.Utf8(path), flags, NativeMethods.Utf8(persist), out IntPtr error);
            NativeMethods.Check(error, "Open " + path);
            if (db == IntPtr.Zero)
            {
                throw InstallerException.ExceptionFromReturnCode(1620, "Not a Windows Installer database: " + path);
            }
            return db;
        }

        private static string Format(string sqlFormat, object[] args)
        {
            if (string.IsNullOrEmpty(sqlFormat))
            {
                throw new ArgumentNullException(nameof(sqlFormat));
            }
            return args == null || args.Length == 0 ? sqlFormat : string.Format(CultureInfo.InvariantCulture, sqlFormat, args);
        }

        private IEnumerable<T> Query<T>(string sql, Record record, Func<Record, int, T> field)
        {
            List<T> results = new List<T>();
            using (View view = OpenView(sql))
            {
                view.Execute(record);
                foreach (Record rec in view)
                {
                    using (rec)
                    {
                        for (int i = 1; i <= rec.FieldCount; i++)
                        {
                            results.Add(field(rec, i));
                        }
                    }
                }
            }
            return results;
        }

        // Plain values (string, int, byte[] for streams, null; "" is null) for the view and transform code.
        internal static object Value(Record rec, int field, ColumnInfo column)
        {
            if (rec.IsNull(field))
            {
                return null;
            }
            if (column.Type == typeof(Stream))
            {
                return rec.GetStreamBytes(field) ?? new byte[0];
            }
            if (column.Type == typeof(string))
            {
                return rec.GetString(field);
            }
            return rec.GetNullableInteger(field);
        }

        internal static void SetValue(Record rec, int field, object value)
        {
            if (value is byte[])
            {
                rec.SetStream(field, (byte[])value);
            }
            else
            {
                rec[field] = value;
            }
        }

        internal static bool SameRow(object[] a, object[] b)
        {
            return a.Length == b.Length && a.Zip(b, (x, y) => x is byte[] && y is byte[] ? ((byte[])x).SequenceEqual((byte[])y) : Equals(x, y)).All(e => e);
        }

        internal void Run(string sql, object[] values)
        {
            using (Record args = new Record(values.Length))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    SetValue(args, i + 1, values[i]);
                }
                Execute(sql, values.Length == 0 ? null : args);
            }
        }

        internal List<object[]> Rows(string sql, object[] values)
        {
            List<object[]> rows = new List<object[]>();
            using (Record args = new Record(values.Length))
            using (View view = OpenView(sql))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    SetValue(args, i + 1, values[i]);
                }
                view.Execute(values.Length == 0 ? null : args);
                foreach (Record rec in view)
                {
                    using (rec)
                    {
                        rows.Add(view.Columns.Select((c, i) => Value(rec, i + 1, c)).ToArray());
                    }
                }
            }
            return rows;
        }
    }
}
