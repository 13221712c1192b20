using System;

namespace cyviRix.FrameworkBO.Util.InteliChart
{
    /// <summary>
    /// Data template for API method:
    /// POST api/BootstrapReferenceData/SavePracticePerson  -- Saves Practice Person (User) Data - Practice Level
    /// Add one or more of these objects to the Messages[] collection for each HTTP POST.
    /// </summary>
    public class SavePracticePerson : VendorID
    {
        /// <summary>Message Category = "BootstrapReferenceData"</summary>
        /// <summary>Message Name     = "SavePracticePerson"</summary>

        [Newtonsoft.Json.JsonIgnore]
        public Guid PersonUid;

        /// <summary>
        /// PracticeSettingsUid is local-only. Nothing in this class reads it.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Guid PracticeSettingsUid;

        /// <summary>
        /// ExternalID, LastName and FirstName are local-only and feed just the log line.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string ExternalID;

        [Newtonsoft.Json.JsonIgnore]
        public string LastName;

        [Newtonsoft.Json.JsonIgnore]
        public string FirstName;

        /// <summary>
        /// The enum names match the two contact members below. As a nested type with no field using
        /// it, it is never serialized.
        /// </summary>
        public enum ContactDefinitionType { EmergencyContact, PrimaryContact };

        #region MEMBERS

        public string VendorPersonId;

        public string VendorPracticeId;

        public string VendorModifyUserId;

        /// <summary>Required.  Long string, in International time.</summary>
        public string VendorModifyDate;

        /// <summary>
        /// Both contacts are serialized by Newtonsoft.Json. When left null they are emitted as null
        /// unless the serializer settings skip nulls.
        /// </summary>
        public ContactDefintion PrimaryContact;

        public ContactDefintion EmergencyContact;



        #endregion
        #region OVERRIDES
        /// <summary>
        /// This returns PersonUid, the same key SavePerson uses, so both messages log against one
        /// local person.
        /// </summary>
        public override Guid? MessageObjectId()
        {
            return PersonUid;
        }

        public override string WebApiDirectory()
        {
            return "api/BootstrapReferenceData/SavePracticePerson";
        }

        public override string MessageCategory()
        {
            return "BootstrapReferenceData";
        }

        public override string MessageName()
        {
            return "SavePracticePerson";
        }

        /// <summary>
        /// The log line labels ExternalID as PatientID.
        /// </summary>
        public override string DiagnosticMessage()
        {
            return $"PatientID({ExternalID}) Name({LastName}, {FirstName})";
        }
        #endregion

    }

}
