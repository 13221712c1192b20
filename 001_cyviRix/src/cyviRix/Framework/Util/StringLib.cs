using System;

namespace cyviRix.Framework.Util
{
    /// <summary>
    /// Small string helpers.
    /// </summary>
    public static class StringLib
    {
        public static bool BeginsWith(string text, string prefix)
        {
            return text != null && prefix != null && text.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The text before the first separator (all of it when there is none).</summary>
        public static string GetFirstItem(string text, char separator)
        {
            if (text == null) return null;
            int index = text.IndexOf(separator);
            return index < 0 ? text : text.Substring(0, index);
        }

        /// <summary>The text after the last separator (all of it when there is none).</summary>
        public static string GetLastItem(string text, char separator)
        {
            if (text == null) return null;
            return text.Substring(text.LastIndexOf(separator) + 1);
        }

        public static bool IsTrimmedStringEmpty(string text)
        {
            return string.IsNullOrWhiteSpace(text);
        }
    }
}
