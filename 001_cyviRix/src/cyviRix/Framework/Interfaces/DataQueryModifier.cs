namespace cyviRix.Framework.Interfaces
{
    /// <summary>
    /// How a report's data query is modified before it runs (IReportDefinitionProvider.Modifier): NorsaVia (3) registers the
    /// parameters with the hub and passes its transaction id on as ReportInstanceUid; AQS (4) passes a fresh instance id.
    /// </summary>
    public static class DataQueryModifier
    {
        public const int NorsaVia = 3;
        public const int AQS = 4;
    }
}
