using System;

namespace cyviRix.FrameworkBO.Util.InteliChart
{
    /// <summary>
    /// Data template for API method:
    /// POST api/BootstrapReferenceData/SavePerson  -- Saves Person (Patient) Data
    /// Add one or more of these objects to the Messages[] collection for each HTTP POST.
    /// </summary>
    public class SavePerson : VendorID
    {
        /// <summary>Message Category = "BootstrapReferenceData"</summary>
        /// <summary>Message Name     = "SavePerson"</summary>


        [Newtonsoft.Json.JsonIgnore]
        public Guid PersonUid;


        /// <summary>Required.  Unique identifier of this person, as assigned by the source system.</summary>
        public string VendorPersonId;


        /// <summary>Required.</summary>
        public string LastName;

        /// <summary>Required. </summary>
        public string FirstName;

        /// <summary>Optional.  String.  May be null or empty.</summary>
        public string MiddleName;

        /// <summary>Optional.  String.  If not null or empty, tends to be used instead of the first name (e.g. to let a person be called "Bud" rather than "Stephen"). </summary>
        public string PreferredName;

        /// <summary>Optional.  String.  If not null or empty, person changed last name by marriage or as direction of court.</summary>
        public string PreviousLastName;

        /// <summary>Required.  String.  Date person first born.</summary>
        public string BirthDate;

        /// <summary>Optional.  String.  Problem if nnnnnnnnn as in 987654321 with no characters.  Correct format is nnn-nn-nnnn.</summary>
        public string SSN;

        /// <summary>Optional.  String.  </summary>
        public string Suffix;

        /// <summary>Required.  String.  "M"=Male, "F" = Female, "U" = Unknown. </summary>
        public string Gender;

        /// <summary>Optional.  TranscodedTerm.  The language this person speaks day-to-day.</summary>
        public TranscodedTerm PrimaryLanguage;

        /// <summary>Optional.  String.  "S" = Single, "M" = Married, "D" = Divorced, "W" = Widowed, "P" = Partnered, "X" = Seperated.</summary>
        public string MaritalStatus;

        /// <summary>Optional.  TranscodedTerm[].  The race(s) this person self-reports.</summary>
        public TranscodedTerm[] Races;

        /// <summary>Optional.  TranscodedTerm[].  The detailed race(s) this person self-reports.</summary>
        public TranscodedTerm[] DetailedRaces;

        /// <summary>Optional.  Boolean.</summary>
        public bool IsDeceased;

        /// <summary>Optional.  String.  Date on which the person is known to have died; only set if IsDeceased is true.</summary>
        public string DeceasedDate;

        /// <summary>Optional.  TranscodedTerm.  The ethnic group this person self-reports belonging to.</summary>
        public TranscodedTerm EthnicGroup;

        /// <summary>Optional.  TranscodedTerm[].  The detailed ethnicities this person self-reports belonging to.</summary>
        public TranscodedTerm[] DetailedEthnicities;

        /// <summary>Optional.  AddressDefinition.  The person's current address, as known to the practice.</summary>
        public AddressDefinition Address;

        /// <summary>Optional.  AddressDefinition.  The person's previous address, if different from the current address.</summary>
        public AddressDefinition PreviousAddress;

        /// <summary>Optional.  String.  The person's business phone.</summary>
        public string BusinessPhone;

        /// <summary>Optional.  String.  The person's personal phone.</summary>
        public string PersonalPhone;

        /// <summary>Optional.  String.  The person's personal email address.</summary>
        public string PersonalEmail;

        /// <summary>Optional.  String.  The person's mobile phone (for receiving text messages).</summary>
        public string MobilePhone;


        /// <summary>Required.  String.  Clinic ID for this person.</summary>
        public string PatientIdentifier;

        /// <summary>Optional.  Boolean.  If true, this is meant to be a deletion request.</summary>
        public bool? IsDeleted;

        /// <summary>Optional.  String.  Long string, in International time.  If null then defaults to practice time.</summary>
        public string VendorPracticeId;

        /// <summary>Required.  Long string, in International time.</summary>
        public string VendorModifyDate;

        /// <summary>
        /// The returned Guid is the local PersonUid, not VendorPersonId. It is Guid.Empty if unset,
        /// because Guid is a value type.
        /// </summary>
        public override Guid? MessageObjectId()
        {
            return PersonUid;
        }

        /// <summary>
        /// This route is shared in category with SavePracticePerson, but the message body differs.
        /// </summary>
        public override string WebApiDirectory()
        {
            return "api/BootstrapReferenceData/SavePerson";
        }

        public override string MessageCategory()
        {
            return "BootstrapReferenceData";
        }

        public override string MessageName()
        {
            return "SavePerson";
        }

        /// <summary>
        /// The log shows the clinic ID and the name only. No birth date or SSN goes into the log
        /// line.
        /// </summary>
        public override string DiagnosticMessage()
        {
            return $"PatientID({PatientIdentifier}) Name({LastName}, {FirstName})";
        }
    }

}
