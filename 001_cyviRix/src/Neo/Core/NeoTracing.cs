using System;
using System.Linq;

namespace Neo.Core
{
    /// <summary>Text of call parameters for messages and traces.</summary>
    public static class NeoTracing
    {
        /// <summary>"a, b, c"; with <paramref name="namedPairs"/> the array alternates names and values: "@a=1, @b=2".</summary>
        public static string ConvertParametersToString(object[] parameters, bool namedPairs)
        {
            if (parameters == null)
                return string.Empty;
            Func<object, string> text = v => v == null || v == DBNull.Value ? "NULL" : v is string || v is Guid || v is DateTime ? "'" + v + "'" : v.ToString();
            if (!namedPairs)
                return string.Join(", ", parameters.Select(text));
            return string.Join(", ", Enumerable.Range(0, (parameters.Length + 1) / 2)
                .Select(i => parameters[2 * i] + "=" + (2 * i + 1 < parameters.Length ? text(parameters[2 * i + 1]) : "")));
        }
    }
}
