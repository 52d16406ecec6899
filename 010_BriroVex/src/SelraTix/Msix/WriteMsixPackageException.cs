/*
 * Writing an MSIX package failed; Reason tells why, for the user.
 */
using System;

namespace SelraTix.Msix
{
    public class WriteMsixPackageException : Exception
    {
        public WriteMsixPackageException(string message, string reason)
            : base(message)
        {
            Reason = reason;
        }

        public string Reason { get; }
    }
}
