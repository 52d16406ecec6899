// Stand-in for Windows Installer's database API (msi.dll, under the names DTF gives it) on Debian's libmsi:
// a view (a prepared query) on a LibmsiQuery. libmsi has no modify call, so Modify runs the SQL it stands for.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.Deployment.WindowsInstaller
{
    public class View : InstallerHandle, IEnumerable<Record>
    {
        private ColumnCollection columns;

        internal View(Database database, string sql) : base(Open(database, sql), "libmsi_query_new")
        {
            Database = database;
            QueryString = sql;
        }

        public Database Database { get; }

        public string QueryString { get; }

        /// <summary>The columns the query returns.</summary>
        public ColumnCollection Columns
        {
            get
            {
                if (columns == null)
                {
                    string[] names = ColumnInfo(0), types = ColumnInfo(1);
                    columns = new ColumnCollection(names.Select((n, i) => new ColumnInfo(n, types[i])).ToList());
                }
                return columns;
            }
        }

        public void Execute()
        {
            Execute(null);
        }

        /// <summary>Runs the query, with the record's fields for its ? parameters.</summary>
        public void Execute(Record executeParams)
        {
            NativeMethods.libmsi_query_execute(Handle, executeParams == null ? IntPtr.Zero : executeParams.Handle, out IntPtr error);
            NativeMethods.Check(error, "Execute " + QueryString);
        }

        /// <summary>The next row, or null after the last one.</summary>
        public Record Fetch()
        {
            IntPtr rec = NativeMethods.libmsi_query_fetch(Handle, out IntPtr error);
            NativeMethods.Check(error, "Fetch " + QueryString);
            return rec == IntPtr.Zero ? null : new Record(rec, this);
        }

        public IEnumerator<Record> GetEnumerator()
        {
            Record rec;
            while ((rec = Fetch()) != null)
            {
                yield return rec;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Changes the view's table by the record, whose fields are the view's columns (the table's keys among them):
        /// Seek/Refresh read the row, Insert/InsertTemporary add it, Update changes it, Assign adds or changes it,
        /// Replace deletes and adds it, Merge adds it unless an equal row is there, Delete deletes it.
        /// </summary>
        public void Modify(ViewModifyMode mode, Record record)
        {
            Match from = Regex.Match(QueryString, @"\bFROM\s+`?([A-Za-z0-9_.]+)`?", RegexOptions.IgnoreCase);
            if (!from.Success)
            {
                throw new InstallerException(1627, "Modify: no table in " + QueryString);
            }
            string table = from.Groups[1].Value;
            IList<string> keys = new TableInfo(Database, table).PrimaryKeys;
            List<int> keyCols = keys.Select(k => Columns.IndexOf(k)).ToList();
            if (keyCols.Contains(-1))
            {
                throw new InstallerException(1627, "Modify: the view lacks a key of " + table);
            }
            object[] values = Columns.Select((c, i) => Database.Value(record, i + 1, c)).ToArray();
            object[] keyValues = keyCols.Select(i => values[i]).ToArray();
            string where = " WHERE " + string.Join(" AND ", keyCols.Select(i => "`" + Columns[i].Name + "` = ?"));
            string names = string.Join(", ", Columns.Select(c => "`" + c.Name + "`"));
            List<object[]> found = mode == ViewModifyMode.Insert || mode == ViewModifyMode.InsertTemporary ? null
                : Database.Rows("SELECT " + names + " FROM `" + table + "`" + where, keyValues);
            bool exists = found != null && found.Count > 0;
            string insert = "INSERT INTO `" + table + "` (" + names + ") VALUES (" + string.Join(", ", values.Select(v => "?")) + ")";
            List<int> others = Enumerable.Range(0, values.Length).Where(i => !keyCols.Contains(i)).ToList();
            string update = "UPDATE `" + table + "` SET " + string.Join(", ", others.Select(i => "`" + Columns[i].Name + "` = ?")) + where;
            object[] updateValues = others.Select(i => values[i]).Concat(keyValues).ToArray();
            switch (mode)
            {
                case ViewModifyMode.Seek:
                case ViewModifyMode.Refresh:
                    if (!exists)
                    {
                        throw new InstallerException(1627, mode + ": no row in " + table);
                    }
                    for (int i = 0; i < values.Length; i++)
                    {
                        Database.SetValue(record, i + 1, found[0][i]);
                    }
                    break;
                case ViewModifyMode.Insert:
                case ViewModifyMode.InsertTemporary:
                    Database.Run(insert + (mode == ViewModifyMode.InsertTemporary ? " TEMPORARY" : ""), values);
                    break;
                case ViewModifyMode.Update:
                    if (!exists)
                    {
                        throw new InstallerException(1627, "Update: no row in " + table);
                    }
                    if (others.Count > 0)
                    {
                        Database.Run(update, updateValues);
                    }
                    break;
                case ViewModifyMode.Assign:
                    if (!exists)
                    {
                        Database.Run(insert, values);
                    }
                    else if (others.Count > 0)
                    {
                        Database.Run(update, updateValues);
                    }
                    break;
                case ViewModifyMode.Replace:
                    if (exists)
                    {
                        Database.Run("DELETE FROM `" + table + "`" + where, keyValues);
                    }
                    Database.Run(insert, values);
                    break;
                case ViewModifyMode.Merge:
                    if (!exists)
                    {
                        Database.Run(insert, values);
                    }
                    else if (!Database.SameRow(found[0], values))
                    {
                        throw new InstallerException(1627, "Merge: a different row is in " + table);
                    }
                    break;
                case ViewModifyMode.Delete:
                    if (exists)
                    {
                        Database.Run("DELETE FROM `" + table + "`" + where, keyValues);
                    }
                    break;
                default:
                    throw new NotImplementedException("View.Modify " + mode);
            }
        }

        private static IntPtr Open(Database database, string sql)
        {
            IntPtr query = NativeMethods.libmsi_query_new(database.Handle, NativeMethods.Utf8(sql), out IntPtr error);
            NativeMethods.Check(error, "OpenView " + sql);
            return query;
        }

        private string[] ColumnInfo(int kind)
        {
            IntPtr rec = NativeMethods.libmsi_query_get_column_info(Handle, kind, out IntPtr error);
            NativeMethods.Check(error, "libmsi_query_get_column_info");
            using (Record r = new Record(rec, null))
            {
                return Enumerable.Range(1, r.FieldCount).Select(r.GetString).ToArray();
            }
        }
    }
}
