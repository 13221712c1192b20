using AppService.Core.Models.FND.Metric;

namespace cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.DTO
{
    /// <summary>
    /// One usage metric posted to the platform metrics service: what was measured, for which
    /// client and period, and the value with its qualifier (its format, e.g. "string" or "JSON").
    /// </summary>
    public class MetricDto
    {
        public string ApplicationName { get; set; }
        public string MetricTypeName { get; set; }
        public string MetricSubTypeName { get; set; }
        public MetricClientDto Client { get; set; }
        public string ActivityStartDate { get; set; }
        public string ActivityEndDate { get; set; }
        public string ValueQualifier { get; set; }
        public string Value { get; set; }
    }
}
