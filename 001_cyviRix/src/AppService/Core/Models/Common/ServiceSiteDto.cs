/*
 * A service site with description, phone, and id, external id and financial center id all held as
 * strings.
 */
namespace AppService.Core.Models.Common
{
    public class ServiceSiteDto
    {
        public string Description { get; set; }
        public string ExternalId { get; set; }
        public string FinancialCenterId { get; set; }
        public string Id { get; set; }
        public string PhoneNumber { get; set; }
    }
}
