/*
 * Guard helpers that throw at once on bad arguments: ArgumentNullException for a null object, or
 * ArgumentException for a null, empty or white-space string, naming the parameter either way.
 */
using System;

namespace AppService.Core.Exceptions
{
    /// <summary>
    /// Argument guards.
    /// </summary>
    public static class Throw
    {
        public static void IfNull(object value, string parameterName)
        {
            if (value == null)
            {
                throw new ArgumentNullException(parameterName);
            }
        }

        public static void IfNullOrWhiteSpace(string value, string parameterName, string message)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                // A null message falls back to a default text built from the parameter name.
                throw message == null ? new ArgumentException($"'{parameterName}' must not be null or white space.", parameterName) : new ArgumentException(message, parameterName);
            }
        }
    }
}
