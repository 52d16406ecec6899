using System;

namespace SelraTix.Database.Exceptions
{
    /// <summary>
    /// An MSI database could not be opened, read or written; the message is for the user.
    /// </summary>
    public class DatabaseException : Exception
    {
        public DatabaseException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
