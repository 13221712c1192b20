namespace cyviRix.Framework.Util
{
    public static class StringExtensions
    {
        /// <summary>Whether value holds text under the comparison given (string.Contains with a comparison, which .NET Framework lacks).</summary>
        public static bool Contains(this string value, string text, System.StringComparison comparisonType)
        {
            return value.IndexOf(text, comparisonType) >= 0;
        }

        /// <summary>
        /// A text longer than maxLength is cut to its first maxLength - trailingLength characters
        /// followed by its last trailingLength characters; a shorter text or null is returned as is.
        /// </summary>
        public static string TruncateWithTrailingCharacters(this string value, int maxLength, int trailingLength)
        {
            if (value == null || value.Length <= maxLength)
                return value;
            if (trailingLength > maxLength)
                trailingLength = maxLength;
            return value.Substring(0, maxLength - trailingLength) + value.Substring(value.Length - trailingLength);
        }

        /// <summary>
        /// The value with every occurrence of text removed; the value itself when text is empty.
        /// </summary>
        public static string RemoveCharacters(this string value, string text)
        {
            return value == null || string.IsNullOrEmpty(text) ? value : value.Replace(text, string.Empty);
        }
    }
}
