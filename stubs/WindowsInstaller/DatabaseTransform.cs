// Stand-in for Windows Installer's database API (msi.dll, under the names DTF gives it) on Debian's libmsi:
// transforms. libmsi's apply-transform fails on every table and it cannot generate one, so ApplyTransform reads
// the .mst (TransformFile) and replays its rows as SQL, and GenerateTransform diffs the two databases' tables
// through SQL and writes the .mst. Both handle new and dropped tables, columns added at the end of a table and
// binary fields; not _Streams or _Storages.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Microsoft.Deployment.WindowsInstaller
{
    public partial class Database
    {
        private static readonly ColumnInfo[] TablesColumns = { new ColumnInfo("Name", "s64") };
        private static readonly ColumnInfo[] ColumnsColumns =
        {
            new ColumnInfo("Table", "s64"), new ColumnInfo("Number", "i2"), new ColumnInfo("Name", "s64"), new ColumnInfo("Type", "i2"),
        };

        /// <summary>Applies a transform, suppressing the error conditions its summary information names.</summary>
        public void ApplyTransform(string transformFile)
        {
            TransformErrors suppress;
            using (SummaryInfo summary = new SummaryInfo(transformFile, false))
            {
                suppress = (TransformErrors)(summary.CharacterCount & 0xffff);
            }
            ApplyTransform(transformFile, suppress);
        }

        /// <summary>
        /// Applies a transform. Adding a row or table that exists, deleting one that is missing or updating a
        /// missing row fail (error 1624) unless suppressed; a suppressed added row that exists updates it.
        /// </summary>
        public void ApplyTransform(string transformFile, TransformErrors errorConditionsToSuppress)
        {
            TransformFile mst = TransformFile.Read(transformFile);
            // The suppress flags are only tested for added or deleted tables and rows and for
            // updated missing rows. ViewTransform has no effect here, whereas Windows Installer
            // creates its temporary _TransformView table when that flag is given.
            Action<TransformErrors, string> fail = (condition, what) =>
            {
                if ((errorConditionsToSuppress & condition) == 0)
                {
                    throw new InstallerException(1624, "Transform " + transformFile + ": " + what + " (error 1624)");
                }
            };
            List<string> tables = TableNames();
            HashSet<string> dropped = new HashSet<string>();
            if (mst.Streams.ContainsKey(TransformFile.TablePrefix + "_Tables"))
            {
                foreach (TransformFile.Row row in mst.Rows("_Tables", TablesColumns, new[] { 0 }))
                {
                    string name = (string)row.Values[0];
                    if (row.Mask == 0 && tables.Remove(name))
                    {
                        Execute("DROP TABLE `" + name + "`");
                        dropped.Add(name);
                    }
                    else if (row.Mask == 0)
                    {
                        fail(TransformErrors.DelMissingTable, "no table " + name + " to delete");
                    }
                    else if (tables.Contains(name))
                    {
                        fail(TransformErrors.AddExistingTable, "table " + name + " exists");
                    }
                }
            }
            if (mst.Streams.ContainsKey(TransformFile.TablePrefix + "_Columns"))
            {
                // A column's number may be null: then it follows the one before it in its table.
                List<TransformFile.Row> added = mst.Rows("_Columns", ColumnsColumns, new[] { 0, 1 }).Where(r => r.Mask != 0).ToList();
                foreach (IGrouping<string, TransformFile.Row> group in added.GroupBy(r => (string)r.Values[0]))
                {
                    int number = 0;
                    List<KeyValuePair<int, ColumnInfo>> columns = group.Select(r => new KeyValuePair<int, ColumnInfo>(
                        r.Values[1] == null ? ++number : (number = (int)r.Values[1]),
                        ColumnInfo.FromMsiType((string)r.Values[2], (int)r.Values[3]))).OrderBy(c => c.Key).ToList();
                    if (!tables.Contains(group.Key))
                    {
                        List<string> keys = group.Where(r => ((int)r.Values[3] & ColumnInfo.MsiKey) != 0).Select(r => (string)r.Values[2]).ToList();
                        Execute(new TableInfo(group.Key, columns.Select(c => c.Value).ToList(), keys).SqlCreateString);
                        tables.Add(group.Key);
                        continue;
                    }
                    ColumnCollection existing = new TableInfo(this, group.Key).Columns;
                    foreach (ColumnInfo column in columns.Select(c => c.Value).Where(c => !existing.Contains(c.Name)))
                    {
                        Execute("ALTER TABLE `" + group.Key + "` ADD " + column.SqlCreateString);
                    }
                }
            }
            foreach (string stream in mst.Streams.Keys.Where(k => k.Length > 1 && k[0] == TransformFile.TablePrefix))
            {
                string table = stream.Substring(1);
                if (table == "_StringPool" || table == "_StringData" || table == "_Tables" || table == "_Columns" || dropped.Contains(table))
                {
                    continue;
                }
                if (!tables.Contains(table))
                {
                    throw new InstallerException(1624, "Transform " + transformFile + ": no table " + table + " (error 1624)");
                }
                TableInfo info = new TableInfo(this, table);
                List<int> keys = info.PrimaryKeys.Select(k => info.Columns.IndexOf(k)).ToList();
                string where = " WHERE " + string.Join(" AND ", keys.Select(k => "`" + info.Columns[k].Name + "` = ?"));
                foreach (TransformFile.Row row in mst.Rows(table, info.Columns, keys))
                {
                    object[] keyValues = keys.Select(k => row.Values[k]).ToArray();
                    bool exists = Rows("SELECT `" + info.Columns[keys[0]].Name + "` FROM `" + table + "`" + where, keyValues).Count > 0;
                    List<int> present = Enumerable.Range(0, info.Columns.Count).Where(i => row.Present[i]).ToList();
                    List<int> set = present.Where(i => !keys.Contains(i)).ToList();
                    if (row.Mask == 0)
                    {
                        if (exists)
                        {
                            Run("DELETE FROM `" + table + "`" + where, keyValues);
                        }
                        else
                        {
                            fail(TransformErrors.DelMissingRow, "no row to delete in " + table);
                        }
                        continue;
                    }
                    if ((row.Mask & 1) != 0 && !exists)
                    {
                        Run("INSERT INTO `" + table + "` (" + string.Join(", ", present.Select(i => "`" + info.Columns[i].Name + "`"))
                            + ") VALUES (" + string.Join(", ", present.Select(i => "?")) + ")", present.Select(i => row.Values[i]).ToArray());
                        continue;
                    }
                    if (!exists)
                    {
                        fail(TransformErrors.UpdateMissingRow, "no row to update in " + table);
                        continue;
                    }
                    if ((row.Mask & 1) != 0)
                    {
                        fail(TransformErrors.AddExistingRow, "the added row exists in " + table);
                    }
                    if (set.Count > 0)
                    {
                        Run("UPDATE `" + table + "` SET " + string.Join(", ", set.Select(i => "`" + info.Columns[i].Name + "` = ?")) + where,
                            set.Select(i => row.Values[i]).Concat(keyValues).ToArray());
                    }
                }
            }
        }

        /// <summary>
        /// Writes a transform that turns referenceDatabase into this database; false (and no file) when they
        /// are the same. A table's columns may only be added at its end.
        /// </summary>
        public bool GenerateTransform(Database referenceDatabase, string transformFile)
        {
            int codepage = CodePage;
            TransformFile mst = TransformFile.New(codepage == 0 ? 1252 : codepage);
            List<string> newTables = TableNames(), oldTables = referenceDatabase.TableNames();
            int[] nameKey = { 0 };
            foreach (string name in oldTables.Except(newTables))
            {
                mst.AddRow("_Tables", 0, TablesColumns, nameKey, new object[] { name }, i => true);
            }
            foreach (string name in newTables)
            {
                TableInfo table = new TableInfo(this, name);
                ColumnCollection columns = table.Columns;
                ColumnCollection oldColumns = oldTables.Contains(name) ? new TableInfo(referenceDatabase, name).Columns : null;
                int oldCount = oldColumns == null ? 0 : oldColumns.Count;
                if (oldCount > columns.Count || Enumerable.Range(0, oldCount).Any(i => oldColumns[i].Name != columns[i].Name
                    || oldColumns[i].ColumnDefinitionString != columns[i].ColumnDefinitionString))
                {
                    throw new InstallerException(1627, "Cannot generate a transform: the columns of table " + name + " changed (error 1627)");
                }
                if (oldColumns == null)
                {
                    mst.AddRow("_Tables", 0x101, TablesColumns, nameKey, new object[] { name }, i => true);
                }
                for (int i = oldCount; i < columns.Count; i++)
                {
                    int type = columns[i].MsiType | (table.PrimaryKeys.Contains(columns[i].Name) ? ColumnInfo.MsiKey : 0);
                    mst.AddRow("_Columns", 0x401, ColumnsColumns, new[] { 0, 1 }, new object[] { name, i + 1, columns[i].Name, type }, k => true);
                }
                List<int> keys = table.PrimaryKeys.Select(k => columns.IndexOf(k)).ToList();
                Dictionary<string, object[]> oldRows = oldColumns == null ? new Dictionary<string, object[]>()
                    : KeyedRows(referenceDatabase.Rows("SELECT " + string.Join(", ", oldColumns.Select(c => "`" + c.Name + "`")) + " FROM `" + name + "`",
                        new object[0]).Select(r => r.Concat(new object[columns.Count - oldCount]).ToArray()), keys);
                Dictionary<string, object[]> newRows = KeyedRows(Rows("SELECT * FROM `" + name + "`", new object[0]), keys);
                foreach (KeyValuePair<string, object[]> row in oldRows.Where(r => !newRows.ContainsKey(r.Key)))
                {
                    mst.AddRow(name, 0, columns, keys, row.Value, keys.Contains);
                }
                foreach (KeyValuePair<string, object[]> row in newRows)
                {
                    object[] old;
                    List<int> changed = !oldRows.TryGetValue(row.Key, out old) ? null
                        : Enumerable.Range(0, columns.Count).Where(i => !keys.Contains(i) && !SameRow(new[] { old[i] }, new[] { row.Value[i] })).ToList();
                    if (changed != null && changed.Count == 0)
                    {
                        continue;
                    }
                    if (changed != null && changed.All(i => i > 0 && i < 16))
                    {
                        mst.AddRow(name, changed.Sum(i => 1 << i), columns, keys, row.Value, i => keys.Contains(i) || changed.Contains(i));
                        continue;
                    }
                    // A new row, or a change the update mask cannot name: (delete and) insert the whole row.
                    if (changed != null)
                    {
                        mst.AddRow(name, 0, columns, keys, old, keys.Contains);
                    }
                    mst.AddRow(name, (columns.Count << 8) | 1, columns, keys, row.Value, i => true);
                }
            }
            if (mst.IsEmpty)
            {
                return false;
            }
            mst.Save(transformFile);
            return true;
        }

        /// <summary>
        /// Writes the transform's summary information: the reference and new platform/language (Template,
        /// LastSavedBy), their product codes and versions and the upgrade code (RevisionNumber), the higher
        /// installer version (PageCount), and the validations and suppressed errors (CharacterCount).
        /// </summary>
        public void CreateTransformSummaryInfo(Database referenceDatabase, string transformFile, TransformErrors errors, TransformValidations validations)
        {
            // libmsi writes summary information only into a database: make it in a scratch one and copy the stream over.
            string scratch = Path.GetTempFileName();
            try
            {
                using (Database temp = new Database(scratch, DatabaseOpenMode.Create))
                {
                    SummaryInfo target = referenceDatabase.SummaryInfo, source = SummaryInfo, summary = temp.SummaryInfo;
                    summary.Title = "Transform";
                    summary.Template = target.Template;
                    summary.LastSavedBy = source.Template;
                    summary.RevisionNumber = referenceDatabase.PropertyValue("ProductCode") + referenceDatabase.PropertyValue("ProductVersion") + ";"
                        + PropertyValue("ProductCode") + PropertyValue("ProductVersion") + ";" + referenceDatabase.PropertyValue("UpgradeCode");
                    summary.PageCount = Math.Max(target.PageCount, source.PageCount);
                    summary.CharacterCount = (int)validations << 16 | (int)errors;
                    summary.Security = 4;
                    temp.Commit();
                }
                byte[] clsid;
                byte[] stream = TransformFile.ReadStorage(scratch, out clsid).First(s => s.Key == TransformFile.SummaryStream).Value;
                List<KeyValuePair<string, byte[]>> streams = TransformFile.ReadStorage(transformFile, out clsid).Where(s => s.Key != TransformFile.SummaryStream).ToList();
                streams.Add(new KeyValuePair<string, byte[]>(TransformFile.SummaryStream, stream));
                TransformFile.WriteStorage(transformFile, clsid, streams);
            }
            finally
            {
                File.Delete(scratch);
            }
        }

        private List<string> TableNames() => ExecuteStringQuery("SELECT `Name` FROM `_Tables`").ToList();

        private string PropertyValue(string property)
        {
            if (!TableNames().Contains("Property"))
            {
                return string.Empty;
            }
            List<object[]> rows = Rows("SELECT `Value` FROM `Property` WHERE `Property` = ?", new object[] { property });
            return rows.Count == 0 ? string.Empty : (string)rows[0][0] ?? string.Empty;
        }

        private static Dictionary<string, object[]> KeyedRows(IEnumerable<object[]> rows, IList<int> keys)
        {
            return rows.ToDictionary(r => string.Join("\u0001", keys.Select(k => Convert.ToString(r[k], CultureInfo.InvariantCulture))));
        }
    }
}
