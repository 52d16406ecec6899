using System;

namespace SelraTix.CLBase
{
    /// <summary>
    /// A command that failed; WaitOnError asks the program to wait for a key (with -waitOnError).
    /// </summary>
    public class CommandExecutionException : Exception
    {
        public CommandExecutionException(string message, bool waitOnError) : base(message)
        {
            WaitOnError = waitOnError;
        }

        public bool WaitOnError { get; }
    }
}
