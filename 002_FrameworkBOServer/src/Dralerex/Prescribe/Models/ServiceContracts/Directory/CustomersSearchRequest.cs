/*
 * Adds customer filters to SearchRequest; Key, CustomerType and Version are nullable, so each can
 * be left unset.
 */
namespace Dralerex.Prescribe.Models.ServiceContracts.Directory
{
    public class CustomersSearchRequest : SearchRequest
    {
        public string Name { get; set; }
        public string ExternalID { get; set; }
        public int? Key { get; set; }
        public CustomerType? CustomerType { get; set; }
        public ApiVersion? Version { get; set; }
    }
}
