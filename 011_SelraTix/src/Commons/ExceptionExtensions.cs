using System;
using System.Reflection;

namespace SelraTix.Commons
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// The first inner exception that is neither an AggregateException nor a TargetInvocationException.
        /// </summary>
        public static Exception Unwrap(this Exception exception)
        {
            while (exception is AggregateException || exception is TargetInvocationException)
            {
                exception = exception.InnerException;
            }

            return exception;
        }
    }
}
