/*
 * Turns address data into CDA AD elements: the use, street lines, city, state, postal code and
 * country are copied over, and a null address stays null.
 */
using System.Collections.Generic;
using System.Linq;
using FrameworkBO.Util.ClincalDocument.DocumentData;
using Surescripts.CdaR2;

namespace FrameworkBO.Util.ClincalDocument.Support
{
    /// <summary>
    /// CDA addresses (AD) from address data; an empty second street line is left out.
    /// </summary>
    public class AddressHelper
    {
        public AD CreateAD(AddressData address)
        {
            if (address == null)
            {
                return null;
            }
            // Both street lines are filtered, so an empty first line is dropped as well. Two empty
            // lines give an empty array, not null.
            return new AD
            {
                use = address.Use,
                streetAddressLine = new[] { address.StreetAddress1, address.StreetAddress2 }.Where(s => !string.IsNullOrEmpty(s)).ToArray(),
                city = address.City,
                state = address.State,
                postalCode = address.ZipCode,
                country = address.Country
            };
        }

        public IEnumerable<AD> CreateAD(IEnumerable<AddressData> addresses)
        {
            // A null list gives an empty sequence, and a null entry gives a null AD. The Select
            // runs only when the result is enumerated.
            return (addresses ?? Enumerable.Empty<AddressData>()).Select(a => CreateAD(a));
        }
    }
}
