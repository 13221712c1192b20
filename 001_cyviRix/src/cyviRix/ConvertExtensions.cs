using System;

namespace cyviRix
{
    /// <summary>
    /// Conversions of column values read as objects or flags.
    /// </summary>
    public static class ConvertExtensions
    {
        /// <summary>The value as a flag: a bool as is, a number as non-zero, "true"/"false" text parsed.</summary>
        public static bool ToBoolean(this object value)
        {
            return Convert.ToBoolean(value);
        }
    }
}
