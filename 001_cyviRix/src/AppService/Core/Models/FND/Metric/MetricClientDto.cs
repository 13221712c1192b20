/*
 * Describes a metric client by name, external id and its type, plus IsVar.
 */
namespace AppService.Core.Models.FND.Metric
{
    public class MetricClientDto
    {
        public string ExternalId { get; set; }
        public string ExternalIdType { get; set; }
        public bool IsVar { get; set; }
        public string Name { get; set; }
    }
}
