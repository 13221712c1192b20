namespace cyviRix.Framework.Util
{
    public static class StringTruncateExtensions
    {
        /// <summary>
        /// The text cut to its first maxLength characters; a shorter text or null is returned as is.
        /// </summary>
        public static string Truncate(this string value, int maxLength)
        {
            if (value == null || value.Length <= maxLength)
            {
                return value;
            }
            return value.Substring(0, maxLength);
        }
    }
}
