using System;

namespace SelraTix.Commons
{
    /// <summary>
    /// An expected failure whose message is meant for the user.
    /// </summary>
    public class AppRuntimeException : Exception
    {
        public AppRuntimeException(string message) : base(message)
        {
        }

        public AppRuntimeException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
