/*
 * Holds one contact's name, phone, email and relationship as public fields, plus a static equality
 * check.
 */
using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class ContactDefinitionDto
    {
        public string VendorContactId;
        public string FirstName;
        public string LastName;
        public string Phone;
        public string Email;
        public string Relationship;

        /// <summary>
        /// Returns true for the same reference or for two nulls, and false when only one side is
        /// null. After that it compares five fields with case-sensitive ordinal rules.
        /// VendorContactId is not compared, so contacts that differ only in id count as the same.
        /// </summary>
        public static bool AreTheSame(ContactDefinitionDto lhv, ContactDefinitionDto rhv)
        {
            if (lhv == rhv) return true;
            if (lhv == null || rhv == null) return false;

            return String.CompareOrdinal(lhv.FirstName, rhv.FirstName) == 0
                   && String.CompareOrdinal(lhv.LastName, rhv.LastName) == 0
                   && String.CompareOrdinal(lhv.Phone, rhv.Phone) == 0
                   && String.CompareOrdinal(lhv.Email, rhv.Email) == 0
                   && String.CompareOrdinal(lhv.Relationship, rhv.Relationship) == 0;
        }
    }
}
