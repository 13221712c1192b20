using System;

namespace cyviRix.FrameworkBO.Util.InteliChart
{
    /// <summary>
    /// This is the data template for POST api/BootstrapClinicalData/SaveFamilyHistory, with one
    /// message per family member condition.
    /// </summary>
    public class SaveFamilyHistory : VendorID
    {
        /// <summary>Family History</summary>

        [Newtonsoft.Json.JsonIgnore]
        public Guid PersonUid;   // NOT a part of the Web Message per Bootstrap request (2013.11.20)
        /// <summary>
        /// This Guid is local-only and serves as the message object id.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Guid PatientFamilyHistoryDiseaseUid;   // NOT a part of the Web Message per Bootstrap request (2013.11.20)
        /// <summary>
        /// These patient fields are local-only and feed just the log line.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string PatientExternalID;
        [Newtonsoft.Json.JsonIgnore]
        public string PatientLastName;
        [Newtonsoft.Json.JsonIgnore]
        public string PatientFirstName;


        /// <summary>
        /// These string members are sent, and they go as null when unset.
        /// </summary>
        public string VendorPersonId;

        public string VendorPracticeId;

        public string VendorFamilyHistoryId;

        public string MemberName;

        /// <summary>Required.  This must match the available Relationship values in the PCMH.FamilyHistory.Relationship column</summary>
        public string SourceRelationship;

        /// <summary>Required.  Values are text strings of the disease or condition</summary>
        public string SourceCondition;

        /// <summary>Optional.  If not provided, then it must be understood to be unknown</summary>
        public int? OnsetAge;

        /// <summary>Optional.  </summary>
        public bool? IsCauseOfDeath;

        /// <summary>Required.  </summary>
        public string ReportedDate;

        /// <summary>
        /// SNOMEDRelationship is sent alongside SourceRelationship.
        /// </summary>
        public string SNOMEDRelationship;

        /// <summary>Required.  This must match the SNOMED code value in the PCMH.PatientFamilyHistoryDisease.Condition column</summary>
        public string SNOMEDCondition;

        /// <summary>Required.  This must match the SNOMED code value in the PCMH.PatientFamilyHistoryDisease.ProblemStatusTypeCtCode column</summary>
        public string SNOMEDProblemStatusTypeCtCode;

        /// <summary>Required.  </summary>
        public string VendorModifyUserId;

        /// <summary>Required.  </summary>
        public string VendorModifyDate;

        /// <summary>Optional.  Boolean.  Default is false = IsActive, true = IsDisplayed.</summary>
        public bool? IsDisplayed;

        /// <summary>
        /// VendorEncounterId can be null when the entry is not tied to a visit.
        /// </summary>
        public string VendorEncounterId;

        /// <summary>Optional.  Boolean. Default is true = IsBiologicalRelationship,  overrided by the SourceRelationship value.</summary>
        public bool? IsBiologicalRelationship;

        #region OVERRIDES
        /// <summary>
        /// The log shows the relationship and condition text, but not the SNOMED codes.
        /// </summary>
        public override string DiagnosticMessage()
        {
            return $"PatientID({PatientExternalID}) Name({PatientLastName}, {PatientFirstName}), Relationship({SourceRelationship}) Disease/Condition({SourceCondition})";
        }

        public override string MessageCategory()
        {
            return "BootstrapClinicalData";
        }

        public override string MessageName()
        {
            return "SaveFamilyHistory";
        }


        /// <summary>
        /// This returns the per-condition Guid, so one relative with two conditions yields two ids.
        /// </summary>
        public override Guid? MessageObjectId()
        {
            return PatientFamilyHistoryDiseaseUid;
        }

        public override string WebApiDirectory()
        {
            return "api/BootstrapClinicalData/SaveFamilyHistory";
        }
        #endregion

    }

}
