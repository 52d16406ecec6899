using System;

namespace SelraTix.Database.Exceptions
{
    /// <summary>
    /// A database could not be opened, read, changed or saved; the message is meant for the user.
    /// </summary>
    public class DatabaseException : Exception
    {
        public DatabaseException(string message) : base(message)
        {
        }

        public DatabaseException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
