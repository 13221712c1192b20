using System;

namespace cyviRix.FrameworkBO.Util.InteliChart
{
    /// <summary>
    /// Data template for API method:
    /// POST api/BootstrapClinicalData/SaveEncounterReason  -- Creates Encounter Reason
    /// </summary>
    public class SaveEncounterReason : VendorID
    {
        /// <summary>Create a new entry for each reason for encounter that needs to be created in the system, using the fields below as a guide.</summary>

        [Newtonsoft.Json.JsonIgnore]
        public Guid VisitUid;   // NOT a part of the resource
        /// <summary>
        /// VisitCCUid is local-only, and nothing in this class reads it.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Guid VisitCCUid;   // NOT a part of the resource

        /// <summary>
        /// These fields are local-only and feed just the log line.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string PatientExternalID;
        [Newtonsoft.Json.JsonIgnore]
        public string PatientLastName;
        [Newtonsoft.Json.JsonIgnore]
        public string PatientFirstName;
        [Newtonsoft.Json.JsonIgnore]
        public string ProviderLastName;
        [Newtonsoft.Json.JsonIgnore]
        public string ProviderFirstName;


        #region MEMBERS

        /// <summary>The vendor ID of the user who created or modified this reason.</summary>
        public string VendorModifyUserId;

        /// <summary>The date and time at which this report was created, in International Time.</summary>
        public string VendorModifyDate;
        /// <summary>
        /// Both identifiers are sent. VendorEncounterId should tie the reason to the encounter
        /// posted by SaveEncounter.
        /// </summary>
        public string VendorEncounterReasonId;
        public string VendorEncounterId;

        /// <summary>Description as displayed in PCMH. eg: Rash, allergy, herpes simplex.</summary>
        public string Reason;
        #endregion

        #region OVERRIDES
        /// <summary>
        /// This returns VisitUid, not VisitCCUid, so all reasons of one visit share one message
        /// object id.
        /// </summary>
        public override Guid? MessageObjectId()
        {
            return VisitUid;
        }

        public override string WebApiDirectory()
        {
            return "api/BootstrapClinicalData/SaveEncounterReason";
        }

        public override string MessageCategory()
        {
            return "BootstrapClinicalData";
        }

        public override string MessageName()
        {
            return "SaveEncounterReason";
        }

        /// <summary>
        /// The log line names no reason text, so lines for several reasons of one visit look the
        /// same.
        /// </summary>
        public override string DiagnosticMessage()
        {
            return $"EncounterReason on Patient(Id:{PatientExternalID}, Name:{PatientLastName}, {PatientFirstName}),  Provider({ProviderLastName}, {ProviderFirstName}), VisitId({VisitUid}) ";
        }
        #endregion
    }

}
