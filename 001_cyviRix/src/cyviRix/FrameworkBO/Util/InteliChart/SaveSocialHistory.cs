using System;

namespace cyviRix.FrameworkBO.Util.InteliChart
{
    /// <summary>
    /// Data template for API method:
    /// POST api/BootstrapClinicalData/SaveSocialHistory  -- Saves Social History Data
    /// </summary>
    public class SaveSocialHistory : VendorID
    {
        /// <summary>Social History</summary>
        [Newtonsoft.Json.JsonIgnore]
        public Guid PersonUid;   // NOT a part of the resource 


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
        /// These identifiers are sent. VendorEncounterId is also sent and can be null when the
        /// history is not tied to a visit.
        /// </summary>
        public string VendorPersonId;
        public string VendorPracticeId;
        public string VendorSocialHistoryId;

        /// <summary>Optional.  Date problem was identified/reported.</summary>
        public string ReportedDate;

        public string VendorEncounterId;

        /// <summary>Optional.  The vendor ID of the user who created or modified this report.</summary>
        public string VendorModifyUserId;

        /// <summary>Required.  The date and time at which this report was created, in International Time.</summary>
        public string VendorModifyDate;
        #region VITALS

        /// <summary>Optional.  Boolean.</summary>
        public bool? IsAlcoholUse;
        /// <summary>Optional.  String</summary>
        public string AlcoholFrequency;
        /// <summary>Optional.  String.  Look at the Meaninful Use Values List tab in master Clinical Data Port Info document - column is part of ONC.  e.g. MU-56</summary>
        public string VendorTobaccoStatusMeaningfulUse;
        /// <summary>Optional.  SNOMED ID string</summary>
        public string TobaccoStatusSnomed;
        /// <summary>Optional.  boolean</summary>
        public bool? IsTobaccoUse;
        /// <summary>Optional.  boolean</summary>
        public bool? IsTobaccoUseEver;
        /// <summary>Optional.  String</summary>
        public string TobaccoAmountPerDay;
        /// <summary>Optional.  Integer</summary>
        public int? TobaccoYears;
        /// <summary>Optional.  boolean</summary>
        public bool? IsTobaccoStop;
        /// <summary>Optional.  String</summary>
        public string Occupation;
        /// <summary>Optional.  String.  PCMH currently supports the following statuses for MaritalStatus = "S" - Single, "M" - Married, "D" - Divorced, "W" - Widowed </summary>
        public string MaritalStatus;
        /// <summary>Optional.  Boolean</summary>
        public bool? IsRetired;
        /// <summary>Optional.  String</summary>
        public string EducationLevel;
        #endregion

        #region OVERRIDES
        /// <summary>
        /// The log line holds only the patient, with no history values.
        /// </summary>
        public override string DiagnosticMessage()
        {
            return $"PatientID({PatientExternalID}) Name({PatientLastName}, {PatientFirstName})";
        }

        public override string MessageCategory()
        {
            return "BootstrapClinicalData";
        }

        public override string MessageName()
        {
            return "SaveSocialHistory";
        }

        /// <summary>
        /// This returns PersonUid, so every social history message for one person shares an id.
        /// </summary>
        public override Guid? MessageObjectId()
        {
            return PersonUid;
        }

        public override string WebApiDirectory()
        {
            return "api/BootstrapClinicalData/SaveSocialHistory";
        }
        #endregion

    }
}
