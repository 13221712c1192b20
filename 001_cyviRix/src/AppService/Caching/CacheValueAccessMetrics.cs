namespace AppService.Caching
{
    /// <summary>
    /// How often a cache answered from memory and how often it had to fetch.
    /// </summary>
    public class CacheValueAccessMetrics
    {
        public int ValueCachedCount { get; set; }
        public int ValueFetchedCount { get; set; }
    }
}
