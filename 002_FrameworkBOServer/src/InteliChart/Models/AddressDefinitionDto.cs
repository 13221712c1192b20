/*
 * Holds one postal address as plain strings and compares two such addresses. CreateAddress and the
 * Address constructor fill only the postal fields from an Address business object, and
 * CreateAddress returns null for a null source. AreTheSame checks ten fields one at a time,
 * ignoring case, and returns false at the first difference.
 */
using System;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class AddressDefinitionDto
    {
        public AddressDefinitionDto()
        {
        }

        /// <summary>
        /// Maps Address1 to AddressLine1, Zip to PostalCode and CountyName to County. Phone, Fax,
        /// Email, the coordinates and VendorAddressId stay null. The argument is dereferenced
        /// without a check, so a null Address throws here; CreateAddress handles null first.
        /// </summary>
        public AddressDefinitionDto(Address a)
        {
            AddressLine1 = a.Address1;
            AddressLine2 = a.Address2;
            City = a.City;
            State = a.State;
            PostalCode = a.Zip;
            Country = a.Country;
            County = a.CountyName;
        }

        #region Not really needed...

        public string Phone { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }
        public string Longitude { get; set; }
        public string Latitude { get; set; }

        #endregion

        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }
        public string County { get; set; }
        public string Country { get; set; }
        public string VendorAddressId { get; set; }

        /// <summary>
        /// Both arguments are dereferenced, so neither may be null. string.Compare treats two nulls
        /// as equal and null as different from "", so "MAIN ST" matches "main st" but null does not
        /// match "". Longitude, Latitude and VendorAddressId are never compared.
        /// </summary>
        public static bool AreTheSame(AddressDefinitionDto lhv, AddressDefinitionDto rhv)
        {
            if (string.Compare(lhv.AddressLine1, rhv.AddressLine1, StringComparison.InvariantCultureIgnoreCase) != 0) return false;
            if (string.Compare(lhv.AddressLine2, rhv.AddressLine2, StringComparison.InvariantCultureIgnoreCase) != 0) return false;
            if (string.Compare(lhv.City, rhv.City, StringComparison.InvariantCultureIgnoreCase) != 0) return false;
            if (string.Compare(lhv.State, rhv.State, StringComparison.InvariantCultureIgnoreCase) != 0) return false;
            if (string.Compare(lhv.PostalCode, rhv.PostalCode, StringComparison.InvariantCultureIgnoreCase) != 0) return false;
            if (string.Compare(lhv.County, rhv.County, StringComparison.InvariantCultureIgnoreCase) != 0) return false;
            if (string.Compare(lhv.Country, rhv.Country, StringComparison.InvariantCultureIgnoreCase) != 0) return false;
            if (string.Compare(lhv.Email, rhv.Email, StringComparison.InvariantCultureIgnoreCase) != 0) return false;
            if (string.Compare(lhv.Fax, rhv.Fax, StringComparison.InvariantCultureIgnoreCase) != 0) return false;
            if (string.Compare(lhv.Phone, rhv.Phone, StringComparison.InvariantCultureIgnoreCase) != 0) return false;
            return true;
        }

        public static AddressDefinitionDto CreateAddress(Address a)
        {
            // A null input gives a null result instead of an exception from the constructor.
            if (a is null) return null;
            return new AddressDefinitionDto(a);
        }
    }
}
