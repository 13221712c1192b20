/*
 * Directory record of an organization that belongs to a customer. Validation requires CustomerID
 * and a non-blank Name, and ID is marked read-only.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Dralerex.Prescribe.Models.ServiceContracts.Directory
{
    public class Organization
    {
        [ReadOnly(true)]
        public int ID { get; set; }
        
        [Required]
        public int CustomerID { get; set; }
        
        public string ExternalID { get; set; }
        
        [Required]
        public string Name { get; set; }
        
        public string RegistrationName { get; set; }
    }
}
