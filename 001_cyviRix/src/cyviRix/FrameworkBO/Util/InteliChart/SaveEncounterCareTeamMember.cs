using System;

namespace cyviRix.FrameworkBO.Util.InteliChart
{
    /// <summary>
    /// Data template for API method:
    /// POST api/BootstrapClinicalData/SaveEncounterCareTeamMember  -- Saves EncounterCareTeamMember Resource Data (not EncounterCareTeamMember)
    /// Add one or more of these objects to the Messages[] collection for each HTTP POST.
    /// </summary>
    public class SaveEncounterCareTeamMember : VendorID
    {
        /// <summary>Create a new entry for each care team member of an encounter that needs to be created in the system, using the fields below as a guide.</summary>

        [Newtonsoft.Json.JsonIgnore] public Guid VisitUid; 
        /// <summary>
        /// ProviderUid and RelVisitPersonUid are local-only and unread in this class. The remaining
        /// ignored fields feed the log line, apart from ServiceSiteName.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore] public Guid ProviderUid; 
        [Newtonsoft.Json.JsonIgnore] public Guid RelVisitPersonUid;
        [Newtonsoft.Json.JsonIgnore] public string PatientExternalID;
        [Newtonsoft.Json.JsonIgnore] public string PatientLastName;
        [Newtonsoft.Json.JsonIgnore] public string PatientFirstName;
        [Newtonsoft.Json.JsonIgnore] public string ProviderLastName;
        [Newtonsoft.Json.JsonIgnore] public string ProviderFirstName;
        [Newtonsoft.Json.JsonIgnore] public string ServiceSiteName;
        [Newtonsoft.Json.JsonIgnore] public string EncounterDate;

        /// <summary>
        /// The string members below have no JsonIgnore attribute, so all of them are posted. Unset
        /// members go as null.
        /// </summary>
        public string VendorPracticeId;

        /// <summary>Required.  Free text unique identifier of the encounter to which the Care Team member relates (usually EncounterID from cb_Visit). </summary>
        public string VendorEncounterId;

        public string VendorProviderId;
        public string VendorEncounterCareTeamId;        
        public string VendorLocationId;
        /// <summary>
        /// FunctionCode is sent and is also shown in the log line.
        /// </summary>
        public string FunctionCode;	
        public string VendorModifyDate;
     
        #region OVERRIDES
        /// <summary>
        /// This returns VisitUid, so several care team members of one visit share the same message
        /// object id.
        /// </summary>
        public override Guid? MessageObjectId()
        {
            return VisitUid;
        }

        public override string WebApiDirectory()
        {
            return "api/BootstrapClinicalData/SaveEncounterCareTeamMember";
        }

        public override string MessageCategory()
        {
            return "BootstrapClinicalData";
        }

        public override string MessageName()
        {
            return "SaveEncounterCareTeamMember";
        }

        /// <summary>
        /// The provider named here is the local name pair, which is not checked against
        /// VendorProviderId.
        /// </summary>
        public override string DiagnosticMessage()
        {
            return $"Encounter on {EncounterDate}, Provider({ProviderLastName}, {ProviderFirstName}), Provider Function: {FunctionCode}, Patient(Id:{PatientExternalID}, Name:{PatientLastName}, {PatientFirstName}), VisitId({VisitUid}) ";
        }
        #endregion
    }

}
