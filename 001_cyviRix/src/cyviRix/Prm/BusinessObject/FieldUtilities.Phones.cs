using System;
using System.Linq;

namespace cyviRix.Prm.BusinessObject
{
    public static partial class FieldUtilities
    {
        /// <summary>The person's first office (or work) phone slot with a number, or null.</summary>
        public static Phone GetPhoneOffice(Person person)
        {
            return FirstPhone(person, p => p.PhoneTypeUid == SystemGuid.PhoneType_Office || p.PhoneTypeUid == SystemGuid.PhoneType_Work);
        }

        /// <summary>The person's first home phone slot with a number, or null.</summary>
        public static Phone GetPhoneHome(Person person)
        {
            return FirstPhone(person, p => p.PhoneTypeUid == SystemGuid.PhoneType_Home);
        }

        /// <summary>The person's first phone slot that takes text messages, or null.</summary>
        public static Phone GetPhoneSms(Person person)
        {
            return FirstPhone(person, p => p.IsSmsEnabled() || p.PhoneTypeUid == SystemGuid.PhoneType_TextCell);
        }

        private static Phone FirstPhone(Person person, Func<Phone, bool> match)
        {
            return person == null ? null : new[] { person.Phone1, person.Phone2, person.Phone3, person.Phone4 }.FirstOrDefault(p => p != null && !p.IsEmpty && match(p));
        }
    }
}
