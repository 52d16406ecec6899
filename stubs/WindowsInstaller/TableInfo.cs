// Stand-in for Windows Installer's database API (msi.dll, under the names DTF gives it) on Debian's libmsi:
// table and column information, read from libmsi's column info ("s72", "I2", "v0"...) and primary keys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>A column: its name and its definition string (s72, L0, I2, i4, v0...).</summary>
    public class ColumnInfo
    {
        // Bits of a column type in the installer's _Columns table.
        internal const int MsiValid = 0x0100, MsiLocalizable = 0x0200, MsiString = 0x0800, MsiNullable = 0x1000,
            MsiKey = 0x2000, MsiTemporary = 0x4000;

        public ColumnInfo(string name, string columnDefinition)
        {
            Name = name;
            ColumnDefinitionString = columnDefinition;
            // A definition whose first letter is none of s, l, g, i, j or v still makes a string
            // column in this stub, unlike DTF's ColumnInfo, which rejects such a letter with an
            // exception.
            char c = char.ToLowerInvariant(columnDefinition[0]);
            Size = int.Parse(columnDefinition.Substring(1), CultureInfo.InvariantCulture);
            IsRequired = char.IsLower(columnDefinition[0]);
            IsLocalizable = c == 'l';
            IsTemporary = c == 'g' || c == 'j';
            Type = c == 'v' ? typeof(Stream) : c == 'i' || c == 'j' ? (Size == 4 ? typeof(int) : typeof(short)) : typeof(string);
        }

        public string Name { get; }

        /// <summary>String, Int16, Int32 or Stream.</summary>
        public Type Type { get; }

        public int Size { get; }

        public bool IsRequired { get; }

        public bool IsTemporary { get; }

        public bool IsLocalizable { get; }

        public string ColumnDefinitionString { get; }

        public string SqlCreateString
        {
            get
            {
                string type = Type == typeof(Stream) ? "OBJECT" : Type == typeof(int) ? "LONG" : Type == typeof(short) ? "SHORT"
                    : Size == 0 ? "LONGCHAR" : "CHAR(" + Size + ")";
                return "`" + Name + "` " + type + (IsRequired ? " NOT NULL" : "") + (IsTemporary ? " TEMPORARY" : "")
                    + (IsLocalizable ? " LOCALIZABLE" : "");
            }
        }

        /// <summary>The column's type in the installer's _Columns table, without the key bit.</summary>
        internal int MsiType
        {
            get
            {
                int type = Type == typeof(Stream) ? MsiString | MsiValid
                    : Type == typeof(string) ? MsiString | 0x400 | MsiValid | Size | (IsLocalizable ? MsiLocalizable : 0)
                    : Type == typeof(int) ? MsiValid | 4 : 0x400 | MsiValid | 2;
                return type | (IsRequired ? 0 : MsiNullable) | (IsTemporary ? MsiTemporary : 0);
            }
        }

        /// <summary>The column of an installer _Columns type.</summary>
        internal static ColumnInfo FromMsiType(string name, int type)
        {
            bool temporary = (type & MsiTemporary) != 0;
            string def = (type & ~(MsiNullable | MsiKey | MsiTemporary)) == (MsiString | MsiValid) ? "v0"
                : (type & MsiString) != 0 ? (temporary ? "g" : (type & MsiLocalizable) != 0 ? "l" : "s") + (type & 0xff)
                : (temporary ? "j" : "i") + ((type & 0xff) == 4 ? 4 : 2);
            return new ColumnInfo(name, (type & MsiNullable) != 0 ? def.ToUpperInvariant() : def);
        }

        public override string ToString() => Name;
    }

    public sealed class ColumnCollection : ReadOnlyCollection<ColumnInfo>
    {
        internal ColumnCollection(IList<ColumnInfo> columns) : base(columns)
        {
        }

        public ColumnInfo this[string columnName]
        {
            get
            {
                int i = IndexOf(columnName);
                if (i < 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(columnName), columnName);
                }
                return this[i];
            }
        }

        public int IndexOf(string columnName)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].Name == columnName)
                {
                    return i;
                }
            }
            return -1;
        }

        public bool Contains(string columnName) => IndexOf(columnName) >= 0;
    }

    public class TableInfo
    {
        public TableInfo(string name, ICollection<ColumnInfo> columns, IList<string> primaryKeys)
        {
            Name = name;
            Columns = new ColumnCollection(columns.ToList());
            PrimaryKeys = new ReadOnlyCollection<string>(primaryKeys);
        }

        internal TableInfo(Database db, string name)
        {
            Name = name;
            using (View view = db.OpenView("SELECT * FROM `" + name + "`"))
            {
                Columns = view.Columns;
            }
            using (Record keys = new Record(NativeMethods.libmsi_database_get_primary_keys(db.Handle, NativeMethods.Utf8(name), out IntPtr error), null))
            {
                NativeMethods.Check(error, "libmsi_database_get_primary_keys " + name);
                PrimaryKeys = new ReadOnlyCollection<string>(Enumerable.Range(1, keys.FieldCount).Select(keys.GetString).ToList());
            }
        }

        public string Name { get; }

        public ColumnCollection Columns { get; }

        public IList<string> PrimaryKeys { get; }

        public string SqlCreateString => "CREATE TABLE `" + Name + "` (" + string.Join(", ", Columns.Select(c => c.SqlCreateString))
            + " PRIMARY KEY " + string.Join(", ", PrimaryKeys.Select(k => "`" + k + "`")) + ")";

        public override string ToString() => Name;
    }

    /// <summary>The tables of a database, by name.</summary>
    public sealed class TableCollection : IEnumerable<TableInfo>
    {
        private readonly Database db;

        internal TableCollection(Database db)
        {
            this.db = db;
        }

        /// <summary>The table, or null when the database has none of that name.</summary>
        public TableInfo this[string table] => Contains(table) ? new TableInfo(db, table) : null;

        public int Count => Names().Count;

        public bool Contains(string table) => Names().Contains(table);

        public IEnumerator<TableInfo> GetEnumerator() => Names().Select(n => new TableInfo(db, n)).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private IList<string> Names() => db.ExecuteStringQuery("SELECT `Name` FROM `_Tables`");
    }
}
