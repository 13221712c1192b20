namespace ApplicationServer.Interfaces
{
    /// <summary>
    /// A query hint a cache table's change query is run with; None runs it as written.
    /// </summary>
    public enum SqlQueryOptimize
    {
        None = 0,
        Recompile = 1,
        ForceOrder = 2
    }
}
