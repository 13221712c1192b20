using System;

namespace cyviRix.Framework.Exceptions
{
    /// <summary>
    /// Text of exceptions for logs and stored error details.
    /// </summary>
    public static class ExceptionHandler
    {
        /// <summary>The full text of the exception: type, message and stack of it and of each inner exception.</summary>
        public static string ExceptionToString(Exception exception)
        {
            return exception == null ? string.Empty : exception.ToString();
        }
    }
}
