/*
 * Extension method that walks an exception's InnerException chain down to the innermost exception.
 */
using System;

namespace ReplicationUtilite.Domain_Layer
{
    static class ExtensionMethods
    {
        public static Exception GetBaseInnerException(this Exception exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException(nameof(exception));
            }

            // For A wrapping B wrapping C, the loop steps from A to B to C and returns C; an
            // exception with no inner exception is returned as it is.
            while (exception.InnerException != null)
            {
                exception = exception.InnerException;
            }

            return exception;
        }
    }
}
