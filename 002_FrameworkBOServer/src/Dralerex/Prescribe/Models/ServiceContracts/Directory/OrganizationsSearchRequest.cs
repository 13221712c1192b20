/*
 * Paged search filter for organizations. Each filter is optional, and Name is capped at 255
 * characters.
 */
using System.ComponentModel.DataAnnotations;

namespace Dralerex.Prescribe.Models.ServiceContracts.Directory
{
    public class OrganizationsSearchRequest : SearchRequest
    {
        [MaxLength(255)] 
        public string Name { get; set; }
        
        public int? CustomerID { get; set; }
        
        public string ExternalID { get; set; }
    }
}
