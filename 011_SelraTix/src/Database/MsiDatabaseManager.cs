using System.IO;
using SelraTix.Commons;
using SelraTix.Database.Exceptions;

namespace SelraTix.Database
{
    /// <summary>
    /// Holds the one database the app works on, from OpenDatabase to CloseDatabase.
    /// </summary>
    public static class MsiDatabaseManager
    {
        private static readonly object Sync = new object();
        private static MsiDatabase database;

        /// <summary>
        /// Opens an MSI (or an MSP, read-only), closing the database opened before without saving it.
        /// </summary>
        public static void OpenDatabase(string filePath, ProgressCallback progress = null)
        {
            progress?.SetMessage("Opening database: " + Path.GetFileName(filePath));
            lock (Sync)
            {
                CloseDatabase();
                database = new MsiDatabase(filePath);
            }
        }

        public static MsiDatabase GetDatabase()
        {
            return database ?? throw new DatabaseException("No database is open.");
        }

        public static bool IsDatabaseOpened()
        {
            return database != null;
        }

        /// <summary>
        /// Closes the open database; changes that were not saved are dropped.
        /// </summary>
        public static void CloseDatabase()
        {
            lock (Sync)
            {
                database?.Dispose();
                database = null;
            }
        }
    }
}
