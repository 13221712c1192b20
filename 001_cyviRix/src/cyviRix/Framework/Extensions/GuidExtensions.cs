using System;

namespace cyviRix.Framework.Extensions
{
    public static class GuidExtensions
    {
        /// <summary>The Guid's text, or null when it is missing or empty.</summary>
        public static string ToStringIfNotNullOrEmpty(this Guid? value)
        {
            return value == null || value == Guid.Empty ? null : value.ToString();
        }
    }
}
