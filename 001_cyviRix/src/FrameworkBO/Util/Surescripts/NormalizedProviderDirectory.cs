/*
 * Holds one provider directory record as plain settable properties: name parts, identifiers and
 * licence numbers, two addresses, eight phones, two emails and a specialty. The constructor fills
 * both address properties and all eight phone properties with new empty value objects. FullName
 * builds a display name from LastName, FirstName and MiddleName, skipping empty parts.
 */
using System;
using FrameworkBO.Values;

namespace FrameworkBO.Util.Surescripts
{
    /// <summary>
    /// all data has been normalized
    /// </summary>
    public class NormalizedProviderDirectory
    {
        public NormalizedProviderDirectory(Guid providerUid)
        {
            // Addresses and phones start as empty value objects instead of null, so code that
            // reads them right after construction can reach their members without a null check.
            Address1 = new AddressValue();
            Address2 = new AddressValue();

            MainPhone = new PhoneValue();
            Phone2 = new PhoneValue();
            Phone3 = new PhoneValue();
            Phone4 = new PhoneValue();
            Phone5 = new PhoneValue();
            Phone6 = new PhoneValue();
            Phone7 = new PhoneValue();
            Phone8 = new PhoneValue();
        }

        public string Identifier { get; set; }
        public string OrganizationName { get; set; }
        public Guid ServiceSiteUid { get; set; }
        public string Data2000WaiverID { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string Suffix { get; set; }
        public string Prefix { get; set; }
        public AddressValue Address1 { get; set; }
        public AddressValue Address2 { get; set; }
        public PhoneValue MainPhone { get; set; }
        public PhoneValue Phone2 { get; set; }
        public PhoneValue Phone3 { get; set; }
        public PhoneValue Phone4 { get; set; }
        public PhoneValue Phone5 { get; set; }
        public PhoneValue Phone6 { get; set; }
        public PhoneValue Phone7 { get; set; }
        public PhoneValue Phone8 { get; set; }
        public Guid SpecialtyUid { get; set; }
        public string SpecialtyName { get; set; }
        public string Email1 { get; set; }
        public string Email2 { get; set; }
        public string ClinicName { get; set; }
        public string SocialSecurityNumber { get; set; }
        public string StateLicenseNumber { get; set; }
        public string UPIN { get; set; }
        public string CertificateToPrescribe { get; set; }
        public string DEANumber { get; set; }
        public string NPI { get; set; }
        public string HIN { get; set; }
        public string MutuallyDefined { get; set; }
        public string MedicareNumber { get; set; }
        public string MedicaidNumber { get; set; }
        public string StateControlSubstanceNumber { get; set; }
        public string REMSHealthcareProviderEnrollmentID { get; set; }
        /// <summary>
        /// Last Name, First Name Middle Name
        /// </summary>
        public string FullName
        {
            // Example: LastName "Smith", FirstName "Ann", MiddleName "B" gives "Smith, Ann B".
            // With no LastName it gives "Ann B". With only MiddleName it gives " B", with a
            // leading space. With no parts set it returns an empty string, never null.
            get
            {
                String name = "";

                if (!String.IsNullOrEmpty(LastName))
                    name = LastName;

                if (!String.IsNullOrEmpty(FirstName))
                {
                    // The comma is added only when a last name is already in the string, so a lone
                    // first name has no leading ", ".
                    if (!String.IsNullOrEmpty(name))
                        name += ", ";

                    name += FirstName;
                }

                if (!string.IsNullOrEmpty(MiddleName))
                    name += " " + MiddleName;

                return name;
            }
        }
    }
}
