/*
 * Holds a postal address as plain strings for the Connect partner.
 */
using System;

namespace cyviRix.FrameworkBO.Services.Connect.Models
{
    public class AddressForConnect
    {
        public string Street { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Zip { get; set; }
    }
}
