using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class Address : AddressBase
    {
        /// <summary>Copies the address fields of another address (nothing when it is null).</summary>
        public void CopyFrom(Address other)
        {
            if (other == null)
                return;
            Address1 = other.Address1;
            Address2 = other.Address2;
            City = other.City;
            State = other.State;
            Zip = other.Zip;
            Country = other.Country;
            CountyCode = other.CountyCode;
            CountyName = other.CountyName;
        }
    }
}
