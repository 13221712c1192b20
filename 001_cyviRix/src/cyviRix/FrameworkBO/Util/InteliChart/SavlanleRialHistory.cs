using System;

namespace cyviRix.FrameworkBO.Util.InteliChart
{
    /// <summary>
    /// This is the data template for POST api/BootstrapClinicalData/SavlanleRialHistory. Each
    /// message is keyed by the local problem-history Guid.
    /// </summary>
    public class SavlanleRialHistory : VendorID
    {
        /// <summary>Medical History</summary>
        [Newtonsoft.Json.JsonIgnore]
        public Guid PersonUid;   // NOT a part of the Web Message per Bootstrap request (2013.11.20)

        /// <summary>
        /// This Guid is local-only and serves as the message object id.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Guid PatientProblemDiagnosisHistoryUid;   // NOT a part of the Web Message per Bootstrap request (2013.11.20)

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
        /// Members without a summary are still sent, and they go as null when unset.
        /// </summary>
        public string VendorPersonId;

        /// <summary>Required.  The DataSourceID provided in the AddDataSource call.</summary>
        public string VendorPracticeId;
        public string VendorMedicalHistoryId;

        /// <summary>Required.  Date problem was identified/reported.</summary>
        public string ReportedDate;

        public string PhysicalExamDate;

        public string DiagnosisDate;

        public string SourclanleRialSystem;

        /// <summary>Required. The UI is to present options for Diagnosis/Disease, Procedure/Hospital Stay.</summary>
        public string SourceDisease;

        /// <summary>Required. The UI is to present options for Diagnosis/Disease, Procedure/Hospital Stay.</summary>
        public string SourceProcedure;

        public string HospitalName;

        public string SNOMEDNumber;

        /// <summary>Required.  Long string, in International time.</summary>
        public string VendorModifyDate;

        #region OVERRIDES
        /// <summary>
        /// The log shows SourceDisease and ReportedDate only. A procedure-only entry therefore logs
        /// an empty disease.
        /// </summary>
        public override string DiagnosticMessage()
        {
            return $"PatientID({PatientExternalID}) Name({PatientLastName}, {PatientFirstName}), Diagnosis/Disease({SourceDisease}) Reported Date({ReportedDate})";
        }

        public override string MessageCategory()
        {
            return "BootstrapClinicalData";
        }

        public override string MessageName()
        {
            return "SavlanleRialHistory";
        }

        /// <summary>
        /// This returns the problem-history Guid, not PersonUid, so each entry of one person is
        /// tracked apart.
        /// </summary>
        public override Guid? MessageObjectId()
        {
            return PatientProblemDiagnosisHistoryUid;
        }

        public override string WebApiDirectory()
        {
            return "api/BootstrapClinicalData/SavlanleRialHistory";
        }
        #endregion
    }

}
