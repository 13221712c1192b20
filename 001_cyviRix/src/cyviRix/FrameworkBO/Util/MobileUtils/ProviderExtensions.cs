/*
 * Chooses a phone for a Provider or a ProviderDirectory entry. Each private GetPhones collects
 * Phone1 to Phone4 in slot order, keeping only phones whose IsComplete is true. GetPrimaryPhone
 * returns the first of these, or the first with the requested PhoneTypeUid. A null provider or
 * person gives an empty list, so the result is null.
 */
using cyviRix.Prm.BusinessObject;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.Util.MobileUtils
{
    public static class ProviderExtensions
    {
        /// <summary>
        /// With a type, the first complete phone of that type wins. Example: Phone1 is complete
        /// with type A and Phone3 is complete with type B; asking for B returns Phone3, and asking
        /// with no type returns Phone1.
        /// </summary>
        public static Phone GetPrimaryPhone(this Provider provider, Guid? type = null)
        {
            if (type != null)
            {
                return provider.GetPhones().FirstOrDefault(p => p.PhoneTypeUid == type);
            }
            else
            {
                return provider.GetPhones().FirstOrDefault();
            }
        }

        /// <summary>
        /// Reads the slots from the provider's Person; an incomplete phone of the requested type is
        /// never returned.
        /// </summary>
        private static IEnumerable<Phone> GetPhones(this ProviderBase provider)
        {
            var phones = new List<Phone>();

            // Comparing with true treats a null anywhere in the chain as false, so missing data
            // skips the slot instead of throwing.
            if (provider?.Person?.Phone1?.IsComplete == true)
            {
                phones.Add(provider.Person.Phone1);
            }

            if (provider?.Person?.Phone2?.IsComplete == true)
            {
                phones.Add(provider.Person.Phone2);
            }

            if (provider?.Person?.Phone3?.IsComplete == true)
            {
                phones.Add(provider.Person.Phone3);
            }

            if (provider?.Person?.Phone4?.IsComplete == true)
            {
                phones.Add(provider.Person.Phone4);
            }

            return phones;
        }

        /// <summary>
        /// Same selection rules as the Provider overload, but the phones sit directly on the
        /// directory entry.
        /// </summary>
        public static Phone GetPrimaryPhone(this ProviderDirectory provider, Guid? type = null)
        {
            if (type != null)
            {
                return provider.GetPhones().FirstOrDefault(p => p.PhoneTypeUid == type);
            }
            else
            {
                return provider.GetPhones().FirstOrDefault();
            }
        }

        /// <summary>
        /// Fills slots in order Phone1 to Phone4, so a lower slot takes priority when several
        /// phones match.
        /// </summary>
        private static IEnumerable<Phone> GetPhones(this ProviderDirectoryBase provider)
        {
            var phones = new List<Phone>();

            if (provider?.Phone1?.IsComplete == true)
            {
                phones.Add(provider.Phone1);
            }

            if (provider?.Phone2?.IsComplete == true)
            {
                phones.Add(provider.Phone2);
            }

            if (provider?.Phone3?.IsComplete == true)
            {
                phones.Add(provider.Phone3);
            }

            if (provider?.Phone4?.IsComplete == true)
            {
                phones.Add(provider.Phone4);
            }

            return phones;
        }
    }
}
