/*
 * Prescriber as received in medication-history data, with contact details, NPI, DEA number and
 * clinic name. An optional agent's first and last names are held in a User.
 */
using System.Collections.Generic;

namespace Dralerex.Prescribe.Models.ServiceContracts.MedHistory.Inbound
{
    public class Prescriber
    {
        public string FirstName { get; set; }
        
        public string LastName { get; set; }
        
        public List<Phone> PhoneNumbers { get; set; }
        
        public Address Address { get; set; }
        
        public string NPI { get; set; }
        
        public string DeaNumber { get; set; }
        
        public User PrescriberAgent { get; set; }
        
        public string ClinicName { get; set; }
    }
}
