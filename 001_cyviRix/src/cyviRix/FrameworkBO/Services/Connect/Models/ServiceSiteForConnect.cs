/*
 * A service site's id, name, phone number and address, with a flag that marks it inactive.
 */
using System;

namespace cyviRix.FrameworkBO.Services.Connect.Models
{
    public class ServiceSiteForConnect
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public bool Inactive { get; set; }

        public string PhoneNumber { get; set; }

        public AddressForConnect Address { get; set; }
    }
}
