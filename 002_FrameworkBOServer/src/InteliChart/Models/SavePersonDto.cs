/*
 * Person demographics payload. Language and ethnic group are single TranscodedTerm values; races
 * and detailed ethnicities are arrays. Current and previous addresses and contact numbers are
 * included.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class SavePersonDto : VendorIdBase
    {
        public string VendorPersonId;
        public string LastName;
        public string FirstName;
        public string MiddleName;
        public string PreferredName;
        public string PreviousLastName;
        public string BirthDate;
        public string Suffix;
        public string Gender;
        public TranscodedTerm PrimaryLanguage;
        public string MaritalStatus;
        /// <summary>
        /// TranscodedTerm.AreTheSame compares these arrays element by element and in order,
        /// ignoring case.
        /// </summary>
        public TranscodedTerm[] Races;
        public TranscodedTerm[] DetailedRaces;
        public bool IsDeceased;
        public string DeceasedDate;
        public TranscodedTerm EthnicGroup;
        public TranscodedTerm[] DetailedEthnicities;
        /// <summary>
        /// Neither address is initialized, so both may be null.
        /// </summary>
        public AddressDefinitionDto Address;
        public AddressDefinitionDto PreviousAddress;
        public string BusinessPhone;
        public string PersonalPhone;
        public string PersonalEmail;
        public string MobilePhone;
        public bool? IsDeleted; // nullable
        public string VendorPracticeId;
        public string VendorModifyDate;
        public string PatientIdentifier;
    }
}
