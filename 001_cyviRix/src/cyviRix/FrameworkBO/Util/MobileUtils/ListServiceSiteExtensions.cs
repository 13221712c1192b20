/*
 * Picks one phone from a service site's four phone slots, considering only phones marked complete
 * and scanning Phone1 through Phone4 in that order. The one-argument overload checks the slots
 * inline and returns the first complete phone. The typed overload gathers the complete phones
 * through the private helper and returns the first whose type id matches. Both return null when
 * nothing qualifies.
 */
using cyviRix.Prm.BusinessObject;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.Util.MobileUtils
{
    public static class ListServiceSiteExtensions
    {
        //returns first populated phone if available
        public static Phone GetPrimaryPhone(this ListServiceSite serviceSite)
        {
            // A null site yields null rather than an exception.
            if (serviceSite == null)
            {
                return null;
            }

            //Phone 1
            if (serviceSite.Phone1?.IsComplete == true)
            {
                return serviceSite.Phone1;
            }
            //Phone 2
            if (serviceSite.Phone2?.IsComplete == true)
            {
                return serviceSite.Phone2;
            }
            //Phone 3
            if (serviceSite.Phone3?.IsComplete == true)
            {
                return serviceSite.Phone3;
            }
            //Phone 4
            if (serviceSite.Phone4?.IsComplete == true)
            {
                return serviceSite.Phone4;
            }
            // Reached when no slot is complete, including when all four slots are null.
            return null;
        }

        public static Phone GetPrimaryPhone(this ListServiceSite serviceSite, System.Guid type)
        {
            // Example: Phone1 is incomplete, Phone2 and Phone4 are complete, and only Phone4 has
            // the matching type, so Phone4 is returned. A null site gives an empty list here, so
            // the result is null.
            return serviceSite.GetPhones().FirstOrDefault(p => p.PhoneTypeUid == type);
        }

        private static IEnumerable<Phone> GetPhones(this ListServiceSiteBase serviceSite)
        {
            // Builds a new list on each call that holds only complete phones in slot order, so
            // FirstOrDefault prefers lower-numbered slots.
            var phones = new List<Phone>();

            if (serviceSite?.Phone1?.IsComplete == true)
            {
                phones.Add(serviceSite.Phone1);
            }

            if (serviceSite?.Phone2?.IsComplete == true)
            {
                phones.Add(serviceSite.Phone2);
            }

            if (serviceSite?.Phone3?.IsComplete == true)
            {
                phones.Add(serviceSite.Phone3);
            }

            if (serviceSite?.Phone4?.IsComplete == true)
            {
                phones.Add(serviceSite.Phone4);
            }

            return phones;
        }
    }
}
