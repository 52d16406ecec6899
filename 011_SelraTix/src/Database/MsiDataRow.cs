/*
 * Holds one row's field values in column order, in an array parallel to the column list. The
 * indexer finds a column by a linear scan for an exact, case-sensitive name match and wraps the
 * value at that index in a new MsiDataField on each access.
 */
using System.Collections.Generic;
using Microsoft.Deployment.WindowsInstaller;
using SelraTix.Database.Exceptions;

namespace SelraTix.Database
{
    /// <summary>
    /// A row read from a table: its fields by column name.
    /// </summary>
    public class MsiDataRow
    {
        private readonly string tableName;
        private readonly IList<ColumnInfo> columns;
        private readonly object[] values;

        internal MsiDataRow(string tableName, IList<ColumnInfo> columns, object[] values)
        {
            this.tableName = tableName;
            this.columns = columns;
            this.values = values;
        }

        public MsiDataField this[string column]
        {
            get
            {
                for (int i = 0; i < columns.Count; i++)
                {
                    if (columns[i].Name == column)
                    {
                        return new MsiDataField(values[i]);
                    }
                }
                // An unknown column is an error naming the table and column, never an empty field.
                throw new DatabaseException("Table " + tableName + " has no column " + column + ".");
            }
        }
    }
}
