namespace cyviRix.Framework.Extensions
{
    public static class NullableExtensions
    {
        /// <summary>The value's text, or an empty string when there is none.</summary>
        public static string ToStringIfNotNullOrEmpty<T>(this T? value) where T : struct
        {
            return value.HasValue ? value.Value.ToString() : string.Empty;
        }
    }
}
