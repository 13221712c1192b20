/*
 * A financial center id with its external id, both strings.
 */
namespace AppService.Core.Models.Common
{
    public class FinancialCenterDto
    {
        public string ExternalId { get; set; }
        public string Id { get; set; }
    }
}
