using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Util.MobileUtils
{
    public static class PatientExtensions
    {
        /// <summary>
        /// Gets the person's preferred phone number if it is complete, otherwise Phone 1 if complete, default null
        /// </summary>
        /// <param name="person"></param>
        /// <returns></returns>
        public static Phone PreferredPhoneNumber(this Person person)
        {
            if (person.PreferredContactMethod == "Phone 4" && person.Phone4.IsComplete)
            { return person.Phone4; }
            if (person.PreferredContactMethod == "Phone 3" && person.Phone3.IsComplete)
            { return person.Phone3; }
            if (person.PreferredContactMethod == "Phone 2" && person.Phone2.IsComplete)
            { return person.Phone2; }
            if (person.Phone1.IsComplete)
            { return person.Phone1; }

            return null;
        }

        /// <summary>
        /// Gets the patient's preferred phone number from the patient's person.
        /// </summary>
        /// <param name="patient"></param>
        /// <returns></returns>
        public static Phone PreferredPhoneNumber(this Patient patient)
        {
            return patient.Person.PreferredPhoneNumber();
        }
    }
}
