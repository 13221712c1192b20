/*
 * Ethnicity lookup entry: string ID, external ID and description.
 */
namespace AppService.Core.Models.Lists
{
    public class EthnicityDto
    {
        public string Description { get; set; }
        public string ExternalId { get; set; }
        public string Id { get; set; }
    }
}
