using System;

namespace SelraTix.Database.Exceptions
{
    /// <summary>
    /// Saving a database failed (the inner exception tells why) and the database was opened again as it is
    /// on disk, without the changes that were not saved.
    /// </summary>
    public class RecoveredDatabaseCommitException : Exception
    {
        public RecoveredDatabaseCommitException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
