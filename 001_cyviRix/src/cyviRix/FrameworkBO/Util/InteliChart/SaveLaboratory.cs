using System;

namespace cyviRix.FrameworkBO.Util.InteliChart
{
    /// <summary>
    /// Data template for API method:
    /// POST api/BootstrapReferenceData/SaveLaboratory  -- Saves Laboratory Reference Data
    /// Add one or more of these objects to the Messages[] collection for each HTTP POST.
    /// </summary>
    public class SaveLaboratory : VendorID
    {
        /// <summary>Message Category = "BootstrapReferenceData"</summary>
        /// <summary>Message Name     = "SaveLaboratory"</summary>

        [Newtonsoft.Json.JsonIgnore]
        public Guid LaboratoryUid;
        /// <summary>
        /// ExternalID is local-only and is used just in the log line.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string ExternalID;

        #region MEMBERS

        /// <summary>Required. In PCMH, this is Laboratory.DataSourceID of the PCMH Echo datasource in this Bootstrap.</summary>
        public string VendorLaboratoryId;

        /// <summary>Optional.  Boolean.  If true, this is meant to be a deletion request.</summary>
        public bool? IsDeleted;

        /// <summary>Optional.</summary>
        public string LaboratoryOid;

        /// <summary>Required.</summary>
        public string LaboratoryName;

        /// <summary>Optional.</summary>
        public AddressDefinition BusinessAddress;

        /// <summary>Required.  Long string, in International time.</summary>
        public string VendorModifyDate;
        #endregion
        #region OVERRIDES
        /// <summary>
        /// A null LaboratoryName logs as an empty string after the colon.
        /// </summary>
        public override string DiagnosticMessage()
        {
            return $"Lab({ExternalID}): {LaboratoryName}";
        }

        public override string MessageCategory()
        {
            return "BootstrapReferenceData";
        }

        public override string MessageName()
        {
            return "SaveLaboratory";
        }

        /// <summary>
        /// The returned Guid is the local LaboratoryUid, which is not sent.
        /// </summary>
        public override Guid? MessageObjectId()
        {
            return LaboratoryUid;
        }

        /// <summary>
        /// The path must agree with MessageCategory and MessageName.
        /// </summary>
        public override string WebApiDirectory()
        {
            return "api/BootstrapReferenceData/SaveLaboratory";
        }
        #endregion

    }

}
