using System;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Values
{
    /// <summary>
    /// A postal address held apart from any entity, copied from a person's address and copied back onto
    /// another entity's address.
    /// </summary>
    [Serializable]
    public class AddressValue
    {
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Country { get; set; }
        public bool IsEmpty { get { return string.IsNullOrWhiteSpace(Address1 + Address2 + City + State + Zip); } }

        public static AddressValue Create(Address address)
        {
            if (address == null)
            {
                return new AddressValue();
            }
            return new AddressValue { Address1 = address.Address1, Address2 = address.Address2, City = address.City, State = address.State, Zip = address.Zip, Country = address.Country };
        }

        /// <summary>Writes this value into <paramref name="target"/> and returns it.</summary>
        public Address AssignToAddress(Address target)
        {
            target.Address1 = Address1;
            target.Address2 = Address2;
            target.City = City;
            target.State = State;
            target.Zip = Zip;
            target.Country = Country;
            return target;
        }
    }
}
