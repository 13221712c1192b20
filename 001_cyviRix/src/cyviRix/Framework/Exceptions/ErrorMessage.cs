using System;

namespace cyviRix.Framework.Exceptions
{
    /// <summary>
    /// Text forms of exceptions for logs.
    /// </summary>
    public static class ErrorMessage
    {
        /// <summary>
        /// The exception's type, message and stack, with its inner exceptions (Exception.ToString);
        /// an empty string for null.
        /// </summary>
        public static string FullExceptionAndStack(Exception exception)
        {
            return exception?.ToString() ?? string.Empty;
        }
    }
}
