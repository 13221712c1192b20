namespace cyviRix.Framework.Reporting
{
    /// <summary>
    /// The level a workflow log is recorded at.
    /// </summary>
    public enum LogEventLevel
    {
        Debug,
        Info,
        Warning,
        Error
    }
}
