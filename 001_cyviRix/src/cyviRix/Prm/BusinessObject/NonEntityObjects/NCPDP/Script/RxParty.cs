using System;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script
{
    /// <summary>The name of a person in a SCRIPT message.</summary>
    public class RxName
    {
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
    }

    /// <summary>An address in a SCRIPT message.</summary>
    public class RxAddress
    {
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string City { get; set; }
        public string StateProvince { get; set; }
        public string PostalCode { get; set; }
        public string CountryCode { get; set; }
    }

    /// <summary>A person of a SCRIPT message: name, address and identifications.</summary>
    public class RxPerson
    {
        public RxName Name { get; set; }
        public RxAddress Address { get; set; }
        public List<RxIdentification> Identifications { get; set; } = new List<RxIdentification>();

        /// <summary>The value of the identification of the given type, or null.</summary>
        public string GetIdentification(RxIdentification.RxIdentificationType type)
        {
            return Identifications?.FirstOrDefault(i => i.Type == type)?.Identifier;
        }
    }

    /// <summary>The patient of a SCRIPT message.</summary>
    public class RxPatient
    {
        public RxPerson Person { get; set; }
        public DateTime? DateOfBirth { get; set; }
        /// <summary>M, F or U.</summary>
        public string GenderCode { get; set; }
    }

    /// <summary>A prescriber or supervisor of a SCRIPT message.</summary>
    public class RxProvider
    {
        public RxPerson Person { get; set; }

        /// <summary>The value of the provider's identification of the given type, or null.</summary>
        public string GetIdentification(RxIdentification.RxIdentificationType type) { return Person?.GetIdentification(type); }
    }
}
