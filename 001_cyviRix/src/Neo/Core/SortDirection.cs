namespace Neo.Core
{
    /// <summary>Sort order of a PropertyComparer (the code names the same two orders in several spellings).</summary>
    public enum SortDirection
    {
        Ascending,
        Descending,
        AscendingCaseInsensitive,
        DescendingCaseInsensitive,
        ASC = Ascending,
        Asc = Ascending,
        ASCENDING = Ascending,
        DESC = Descending,
        DESCENDING = Descending,
        ASCENDING_CASE_INSENSITIVE = AscendingCaseInsensitive,
        DESCENDING_CASE_INSENSITIVE = DescendingCaseInsensitive
    }
}
