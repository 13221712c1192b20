namespace FrameworkBO.Util.Observation
{
    /// <summary>
    /// Which unit system observation values are reviewed in: the one they were entered in, metric, English, or both.
    /// </summary>
    public enum ReviewUnitOptions
    {
        Default,
        MetricOverride,
        EnglishOverride,
        BothEnglishMetricOverride
    }
}
