/*
 * Three plain strings for a metric registration request: Name, Type and SalesforceID.
 */
namespace AppService.Core.Models.Identity
{
    public class MetricRegistrationRequestDto
    {
        public string Name { get; set; }
        public string SalesforceID { get; set; }
        public string Type { get; set; }
    }
}
