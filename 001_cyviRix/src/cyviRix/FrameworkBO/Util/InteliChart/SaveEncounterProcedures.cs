using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Util.InteliChart
{
    /// <summary>
    /// Data template for API method:
    /// POST api/BootstrapClinicalData/SaveEncounterProcedures, see InteliChart_ClinicalData_Message_Formats.doc
    /// Create an Encounter Procedures entry each time an Encounter occurs - use Visit Messages - Visit Create message.
    /// </summary>
    public class SaveEncounterProcedures : VendorID
    {
        /// <summary>Create a new entry in the VisitMessages table for each visit that needs to be created in the system.</summary>

        [Newtonsoft.Json.JsonIgnore]
        public Guid VisitUid;   // NOT a part of the resource per Bootstrap team, but used for tracking purposes

        #region DIAGNOSTICS
        /// <summary>
        /// The diagnostic fields are local-only. ProcedureCount is a string that the caller fills
        /// in, and it is not computed from Procedures.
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
        [Newtonsoft.Json.JsonIgnore]
        public string ServiceSiteName;
        [Newtonsoft.Json.JsonIgnore]
        public string EncounterDate;
        [Newtonsoft.Json.JsonIgnore]
        public string ProcedureCount;
        #endregion


        /// <summary>
        /// VendorEncounterId is a string here, while SaveEncounterDiagnosis uses a Guid for the
        /// same name.
        /// </summary>
        public string VendorEncounterId;
        /// <summary>
        /// The list starts out empty, so it posts [] unless items are added.
        /// </summary>
        public List<EncounterProcedure> Procedures = new List<EncounterProcedure>();

        #region OVERRIDES
        /// <summary>
        /// The returned Guid is the local VisitUid, which is never sent.
        /// </summary>
        public override Guid? MessageObjectId()
        {
            return VisitUid;
        }

        public override string WebApiDirectory()
        {
            return "api/BootstrapClinicalData/SaveEncounterProcedures";
        }

        public override string MessageCategory()
        {
            return "BootstrapClinicalData";
        }

        public override string MessageName()
        {
            return "SaveEncounterProcedures";
        }

        /// <summary>
        /// The count shown is the ProcedureCount string and not Procedures.Count, so it can
        /// disagree with the list.
        /// </summary>
        public override string DiagnosticMessage()
        {
            return $"Encounter on {EncounterDate}, Procedure Count: {ProcedureCount}, Patient(Id:{PatientExternalID}, Name:{PatientLastName}, {PatientFirstName}),  Provider({ProviderLastName}, {ProviderFirstName}), VisitId({VisitUid}) ";
        }
        #endregion

    }

    /// <summary>
    /// This class is a list item in SaveEncounterProcedures.Procedures. All members except
    /// DisplayOrder are serialized.
    /// </summary>
    public class EncounterProcedure
    {
        #region MEMBERS

        /// <summary>
        /// DisplayOrder is local-only. The list is posted in its insertion order, and this value is
        /// not used for sorting here.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public int DisplayOrder;

        /// <summary>Optional.  Date procedure was identified/reported.</summary>       
        public string VendorModifyDate;
        /// <summary>	Optional.	Used for inserting this Procedure</summary>       
        public string VendorModifyUserId;
        /// <summary>
        /// These string members are all sent. When unset they serialize as null.
        /// </summary>
        public string VendorEncounterProcedureId;
        public string VendorProviderId;
        /// <summary> The provider-reported code value as present in the source record in the practice system. </summary>
        public string SourceCode;
        /// <summary> The type of the Source Code value (e.g., CPT4, HCPCS, etc.). </summary>
        public string SourceCodeType;
        public string SourceCodeDescription;
        public string Modifier;
        public string AssociatedDxCode;
        public string AssociatedDxDescDescription;
        /// <summary> The procedure date. </summary>
        public string ServiceDate;

        #endregion
    }


}
