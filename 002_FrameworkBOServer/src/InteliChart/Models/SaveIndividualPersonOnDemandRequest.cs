/*
 * Declares the person payload as a PayloadMessageBase subtype made up of string, address,
 * coded-term and flag fields.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// The person sent to the portal when a patient is saved in the practice system: name,
    /// address, birth and death, language, races and ethnicities, phones and e-mail.
    /// </summary>
    public class SaveIndividualPersonOnDemandRequest : PayloadMessageBase
    {
        public string VendorPersonId { get; set; }
        public string VendorPracticeId { get; set; }
        /// <summary>
        /// Every date in this request, BirthDate and DeceasedDate included, is a string, so its
        /// format is fixed by the code that fills it, not by this type.
        /// </summary>
        public string VendorModifyDate { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string Suffix { get; set; }
        public string PreferredName { get; set; }
        public string PreviousLastName { get; set; }
        /// <summary>
        /// The current and the previous address share the AddressDefinitionDto type.
        /// </summary>
        public AddressDefinitionDto Address { get; set; }
        public AddressDefinitionDto PreviousAddress { get; set; }
        public string BirthDate { get; set; }
        public string Gender { get; set; }
        public string MaritalStatus { get; set; }
        /// <summary>
        /// Language and ethnic group take one TranscodedTerm each, while races, detailed races and
        /// detailed ethnicities take arrays.
        /// </summary>
        public TranscodedTerm PrimaryLanguage { get; set; }
        public TranscodedTerm[] Races { get; set; }
        public TranscodedTerm[] DetailedRaces { get; set; }
        public TranscodedTerm EthnicGroup { get; set; }
        public TranscodedTerm[] DetailedEthnicities { get; set; }
        /// <summary>
        /// Nothing in this type ties IsDeceased to DeceasedDate; each is set on its own.
        /// </summary>
        public bool IsDeceased { get; set; }
        public string DeceasedDate { get; set; }
        public string PatientIdentifier { get; set; }
        public string BusinessPhone { get; set; }
        public string PersonalPhone { get; set; }
        public string MobilePhone { get; set; }
        public string PersonalEmail { get; set; }
    }
}
