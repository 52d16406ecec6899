using System;

namespace SelraTix.CLBase
{
    /// <summary>
    /// A command line that names no command or gives wrong arguments.
    /// </summary>
    public class UnsupportedCLArgException : Exception
    {
        public UnsupportedCLArgException(string message) : base(message)
        {
        }
    }
}
