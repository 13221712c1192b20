/*
 * Picks single contact values from a Person for registration, returning string.Empty instead of
 * null when nothing qualifies. Email takes the first non-empty of two addresses, and phone takes
 * the first of four numbers that is present and of an accepted type. The address fields read only
 * Address1.
 */
using cyviRix.Prm.BusinessObject;
using System;

namespace FrameworkBO.Server.Identity
{
    public static class PersonIdentityMapperHelper
    {
        public static string MapEmailForRegistration(Person person)
        {
            // IsNullOrEmpty lets a whitespace-only Email1 win over a filled Email2.
            if (!string.IsNullOrEmpty(person.Email1))
                return person.Email1;
            if (!string.IsNullOrEmpty(person.Email2))
                return person.Email2;
            return string.Empty;
        }

        public static string MapPhoneForRegistration(Person person)
        {
            // Phones are tried in order 1 to 4; for example, a fax in Phone1 and a mobile in
            // Phone2 returns Phone2. Only null numbers are skipped, so an empty number string is
            // returned.
            if (person.Phone1 != null && person.Phone1.PhoneNumber != null && IsValidPhoneType(person.Phone1.PhoneTypeUid))
                return person.Phone1.PhoneNumber;
            if (person.Phone2 != null && person.Phone2.PhoneNumber != null && IsValidPhoneType(person.Phone2.PhoneTypeUid))
                return person.Phone2.PhoneNumber;
            if (person.Phone3 != null && person.Phone3.PhoneNumber != null && IsValidPhoneType(person.Phone3.PhoneTypeUid))
                return person.Phone3.PhoneNumber;
            if (person.Phone4 != null && person.Phone4.PhoneNumber != null && IsValidPhoneType(person.Phone4.PhoneTypeUid))
                return person.Phone4.PhoneNumber;
            return string.Empty;
        }

        public static string MapAddressLine1ForRegistration(Person person)
        {
            // Each address field is checked on its own, so a missing city still lets the street
            // line be returned.
            if (person.Address1 != null && person.Address1.Address1 != null)
                return person.Address1.Address1;
            return string.Empty;
        }
        public static string MapCityForRegistration(Person person)
        {
            if (person.Address1 != null && person.Address1.City != null)
                return person.Address1.City;
            return string.Empty;
        }
        public static string MapStateForRegistration(Person person)
        {
            if (person.Address1 != null && person.Address1.State != null)
                return person.Address1.State;
            return string.Empty;
        }
        public static string MapZipForRegistration(Person person)
        {
            if (person.Address1 != null && person.Address1.Zip != null)
                return person.Address1.Zip;
            return string.Empty;
        }

        /// <summary>
        /// Rejects the fax, pager, Rx, text cell, pay-to and billing question types; every other
        /// uid, including unrecognised ones, counts as a usable phone.
        /// </summary>
        private static bool IsValidPhoneType(Guid phoneTypeUid)
        {
            bool validPhone = true;

            if (phoneTypeUid == SystemGuid.PhoneType_Fax)
                validPhone = false;
            else if (phoneTypeUid == SystemGuid.PhoneType_Pager)
                validPhone = false;
            else if (phoneTypeUid == SystemGuid.PhoneType_Rx)
                validPhone = false;
            else if (phoneTypeUid == SystemGuid.PhoneType_TextCell)
                validPhone = false;
            else if (phoneTypeUid == SystemGuid.PhoneType_PayTo)
                validPhone = false;
            else if (phoneTypeUid == SystemGuid.PhoneType_BillingQuestion)
                validPhone = false;
            else
                validPhone = true;

            return validPhone;
        }
    }
}
