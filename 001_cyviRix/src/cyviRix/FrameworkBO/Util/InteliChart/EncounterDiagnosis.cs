using System;

namespace cyviRix.FrameworkBO.Util.InteliChart
{
    /// <summary>
    /// This class is a list item in SaveEncounterDiagnosis.Diagnoses and not a message itself. It
    /// has no overrides and no JsonIgnore fields, so every member is serialized.
    /// </summary>
    public class EncounterDiagnosis
    {
        #region MEMBERS

        /// <summary>
        /// Both identifiers are Guid values and serialize as Guid strings. Guid.Empty is sent when
        /// they are unset.
        /// </summary>
        public Guid VendorProviderId;
        public Guid VendorEncounterDiagnosisId;
        /// <summary> Problem status to be created. Must be a string of at least 1 character. Dropping will be an empty/missing string. </summary>
        public string DxStatus;

        /// <summary> Dx code. </summary>
        public string SourceDxCode;

        /// <summary> ICD9CM or ICD10CM only. </summary>
        public string SourceDxType;

        /// <summary> Dx description. </summary>
        public string SourceDxDescription;

        /// <summary>Diagnosis ClinicianText.</summary>
        public string SourceDxClinician;

        /// <summary>Optional.  Date problem was identified/reported.</summary>
        public string ReportedDate;

        /// <summary>Optional.  Date problem was last modified, in International time.</summary>
        public string VendorModifyDate;

        /// <summary>Optional.  SNOMED code.</summary>
        public string SnomedCode;
        #endregion
    }



}
