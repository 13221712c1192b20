/*
 * Holds a postal and contact address in the shape exchanged as JSON. It is built either empty, for
 * deserialization, or from an Address business object through CreateAddress, which maps null to
 * null. AreTheSame lets callers tell whether an address changed by comparing most of its fields
 * without regard to case.
 */
using System;
using System.Linq;

using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Util.InteliChart
{
    public class AddressDefinition
    {
        public string Phone;
        public string Fax;
        public string Email;
        public string Longitude;
        public string Latitude;
        public string AddressLine1;
        public string AddressLine2;
        public string City;
        public string State;
        public string PostalCode;
        public string County;
        public string Country;

        public string VendorAddressId;

        public AddressDefinition()
        {
            // empty constructor for copying from json
        }
        /// <summary>
        /// Copies only the postal fields, renaming Zip to PostalCode and CountyName to County.
        /// Phone, Fax, Email, the coordinates and VendorAddressId stay null. The argument is
        /// dereferenced directly, so a null Address throws; CreateAddress is the entry point that
        /// tolerates null.
        /// </summary>
        public AddressDefinition(Address a)
        {
            AddressLine1 = a.Address1;
            AddressLine2 = a.Address2;
            City = a.City;
            State = a.State;
            PostalCode = a.Zip;
            Country = a.Country;
            County = a.CountyName;
        }

        /// <summary>
        /// Compares the postal fields plus Email, Fax and Phone using invariant-culture,
        /// case-insensitive comparison, so "Main St" equals "MAIN ST". Two nulls compare equal, but
        /// null against "" does not. Longitude, Latitude and VendorAddressId are not compared. Both
        /// arguments are dereferenced, so neither may be null.
        /// </summary>
        public static bool AreTheSame(AddressDefinition lhv, AddressDefinition rhv)
        {
            return (string.Compare(lhv.AddressLine1, rhv.AddressLine1, StringComparison.InvariantCultureIgnoreCase) == 0
                && string.Compare(lhv.AddressLine2, rhv.AddressLine2, StringComparison.InvariantCultureIgnoreCase) == 0
                && string.Compare(lhv.City, rhv.City, StringComparison.InvariantCultureIgnoreCase) == 0
                && string.Compare(lhv.State, rhv.State, StringComparison.InvariantCultureIgnoreCase) == 0
                && string.Compare(lhv.PostalCode, rhv.PostalCode, StringComparison.InvariantCultureIgnoreCase) == 0
                && string.Compare(lhv.County, rhv.County, StringComparison.InvariantCultureIgnoreCase) == 0
                && string.Compare(lhv.Country, rhv.Country, StringComparison.InvariantCultureIgnoreCase) == 0
                && string.Compare(lhv.Email, rhv.Email, StringComparison.InvariantCultureIgnoreCase) == 0
                && string.Compare(lhv.Fax, rhv.Fax, StringComparison.InvariantCultureIgnoreCase) == 0
                && string.Compare(lhv.Phone, rhv.Phone, StringComparison.InvariantCultureIgnoreCase) == 0
            );
        }

        public static AddressDefinition CreateAddress(Address a)
        {
            if (a == null)
                return null;

            return new AddressDefinition(a);
        }
    }
}
