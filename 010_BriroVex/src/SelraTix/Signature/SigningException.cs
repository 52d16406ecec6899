/*
 * Signing a package failed; the message is for the user.
 */
using System;

namespace SelraTix.Signature
{
    public class SigningException : Exception
    {
        public SigningException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
