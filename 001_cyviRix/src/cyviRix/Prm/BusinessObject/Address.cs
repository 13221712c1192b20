using System;
using System.Runtime.CompilerServices;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject
{
    public class Address : AddressBase
    {
        /// <summary>The address in the owner's column <paramref name="column"/>.</summary>
        public Address(IEntityObject owner, string column) : base(owner, column) { }

        /// <summary>The address in the column named after the calling property; <paramref name="xml"/> is the column read through GetValue, which lets the entity map see the column.</summary>
        public static Address Of(IEntityObject owner, string xml, [CallerMemberName] string column = null)
        {
            return new Address(owner, column);
        }

        /// <summary>The XML to store for <paramref name="address"/> (null clears the column).</summary>
        public static string XmlOf(Address address)
        {
            return address == null ? null : address.Xml;
        }

        /// <summary>Copies the address fields of another address (nothing when it is null).</summary>
        public void CopyFrom(Address other)
        {
            if (other == null)
                return;
            Xml = other.Xml;
        }
    }
}
