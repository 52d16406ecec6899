/*
 * Thrown by validating setters, carrying the failed rule's error text as its message.
 */
using System;

namespace SelraTix.Presentation
{
    public class ValidationException : Exception
    {
        public ValidationException(string errorMessage)
            : base(errorMessage)
        {
        }
    }
}
