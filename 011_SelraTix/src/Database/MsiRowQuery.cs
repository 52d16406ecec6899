using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Deployment.WindowsInstaller;
using SelraTix.Database.Exceptions;

namespace SelraTix.Database
{
    /// <summary>
    /// The rows of a table whose columns hold the values given to Where (all rows without conditions).
    /// </summary>
    public class MsiRowQuery
    {
        private readonly MsiDataTable table;
        private readonly List<KeyValuePair<string, object>> conditions = new List<KeyValuePair<string, object>>();

        internal MsiRowQuery(MsiDataTable table)
        {
            this.table = table;
        }

        /// <summary>
        /// Keeps the rows whose column holds the value (a string, or an int for an integer column).
        /// </summary>
        public MsiRowQuery Where(string column, object value)
        {
            conditions.Add(new KeyValuePair<string, object>(column, value));
            return this;
        }

        /// <summary>
        /// The one row found, or null when there is none; more than one is a DatabaseException.
        /// </summary>
        public MsiDataRow GetSingleResult()
        {
            List<MsiDataRow> rows = GetResults();
            if (rows.Count > 1)
            {
                throw new DatabaseException("Table " + table.Name + " has " + rows.Count + " rows where one was expected.");
            }
            return rows.FirstOrDefault();
        }

        public List<MsiDataRow> GetResults()
        {
            // The values go in as parameters; the column names are quoted identifiers.
            string sql = "SELECT * FROM `" + table.Name + "`"
                + (conditions.Count == 0 ? string.Empty : " WHERE " + string.Join(" AND ", conditions.Select(c => "`" + c.Key + "` = ?")));
            List<MsiDataRow> rows = new List<MsiDataRow>();
            try
            {
                using (View view = table.Database.OpenView(sql))
                using (Record parameters = conditions.Count == 0 ? null : new Record(conditions.Select(c => c.Value).ToArray()))
                {
                    view.Execute(parameters);
                    List<ColumnInfo> columns = view.Columns.ToList();
                    foreach (Record record in view)
                    {
                        using (record)
                        {
                            rows.Add(new MsiDataRow(table.Name, columns, Enumerable.Range(1, columns.Count).Select(i => Value(record[i])).ToArray()));
                        }
                    }
                }
            }
            catch (InstallerException e)
            {
                throw new DatabaseException("Failed to read table " + table.Name + ": " + e.Message, e);
            }
            return rows;
        }

        // A binary field is read whole, so that the row outlives the query.
        private static object Value(object field)
        {
            if (field is Stream stream)
            {
                using (stream)
                using (MemoryStream copy = new MemoryStream())
                {
                    stream.CopyTo(copy);
                    return copy.ToArray();
                }
            }
            return field;
        }
    }
}
