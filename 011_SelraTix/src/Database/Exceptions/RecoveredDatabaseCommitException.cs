using System;

namespace SelraTix.Database.Exceptions
{
    /// <summary>
    /// Committing an MSI database failed and its earlier state was restored; the inner exception
    /// tells why the commit failed.
    /// </summary>
    public class RecoveredDatabaseCommitException : Exception
    {
        public RecoveredDatabaseCommitException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
