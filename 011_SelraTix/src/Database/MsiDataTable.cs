using InstallerDatabase = Microsoft.Deployment.WindowsInstaller.Database;

namespace SelraTix.Database
{
    /// <summary>
    /// A table of a database, read through queries (FindRows).
    /// </summary>
    public class MsiDataTable
    {
        internal MsiDataTable(InstallerDatabase database, string name)
        {
            Database = database;
            Name = name;
        }

        internal string Name { get; }

        internal InstallerDatabase Database { get; }

        /// <summary>
        /// A query of the table's rows, narrowed by Where.
        /// </summary>
        public MsiRowQuery FindRows()
        {
            return new MsiRowQuery(this);
        }
    }
}
