/*
 * Holds a contact person's details and compares two contacts to see whether they differ.
 */
namespace cyviRix.FrameworkBO.Util.InteliChart
{
    public class ContactDefintion
    {
        public string VendorContactId;
        public string FirstName;
        public string LastName;
        public string Phone;
        public string Email;
        public string Relationship;

        /// <summary>
        /// The same reference, including both null, returns true; exactly one null returns false.
        /// The comparison is case-sensitive under the current culture, and VendorContactId is
        /// ignored, so contacts with different ids but equal details count as the same.
        /// </summary>
        public static bool AreTheSame(ContactDefintion lhv, ContactDefintion rhv)
        {
            if (lhv == rhv)
                return true;
            if (lhv == null || rhv == null)
                return false;

            return (string.Compare(lhv.FirstName, rhv.FirstName) == 0 &&
                string.Compare(lhv.LastName, rhv.LastName) == 0 &&
                string.Compare(lhv.Phone, rhv.Phone) == 0 &&
                string.Compare(lhv.Email, rhv.Email) == 0 &&
                string.Compare(lhv.Relationship, rhv.Relationship) == 0);
        }
    }
}
