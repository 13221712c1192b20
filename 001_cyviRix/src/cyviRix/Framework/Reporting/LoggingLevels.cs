namespace cyviRix.Framework.Reporting
{
    /// <summary>
    /// The workflow log levels under the name some callers use for them.
    /// </summary>
    public static class LoggingLevels
    {
        public const LogEventLevel Debug = LogEventLevel.Debug;
        public const LogEventLevel Info = LogEventLevel.Info;
        public const LogEventLevel Warning = LogEventLevel.Warning;
        public const LogEventLevel Error = LogEventLevel.Error;
    }
}
