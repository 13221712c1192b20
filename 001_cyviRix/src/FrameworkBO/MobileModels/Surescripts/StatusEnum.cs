namespace AppService.Core.Models.Surescripts
{
    /// <summary>
    /// Lowercase member names are kept as they stand.
    /// </summary>
    public enum StatusEnum
    {
        none,
        denied,
        insufficient,
        unchanged,
        processing,
        completed,
        error,
        disposed,
        /// <summary>The names the real-time savings and formulary replies give their states.</summary>
        Approved,
        Info,
        Error = error,
        Unknown,
        IncomingLink,
        Pending,
        None = none,
        Action,
        Exception
    }
}
