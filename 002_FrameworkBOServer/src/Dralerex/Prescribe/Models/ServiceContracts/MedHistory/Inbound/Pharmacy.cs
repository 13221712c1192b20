/*
 * Dispensing pharmacy in medication-history data, identified by store number and name, with phones
 * and an address.
 */
using System.Collections.Generic;

namespace Dralerex.Prescribe.Models.ServiceContracts.MedHistory.Inbound
{
    public class Pharmacy
    {
        public string StoreNumber { get; set; }

        public string StoreName { get; set; }

        public List<Phone> PhoneNumbers { get; set; }

        public Address Address { get; set; }
    }
}
