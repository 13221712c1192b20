namespace AppService.Frameworks.Core.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// The number the text holds, or null when it holds none.
        /// </summary>
        public static int? ParseToInt(this string value) => int.TryParse(value, out var result) ? result : (int?)null;
    }
}
