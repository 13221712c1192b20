using System;

namespace cyviRix.FrameworkBO.Util.InteliChart
{
    /// <summary>
    /// Data template for API method:
    /// POST api/BootstrapReferenceData/SavePayer  -- Saves Payer Data
    /// Add one or more of these objects to the Messages[] collection for each HTTP POST.
    /// </summary>
    public class SavePayer : VendorID
    {
        /// <summary>Message Category = "BootstrapReferenceData"</summary>
        /// <summary>Message Name     = "SavePayer"</summary>

        /// <summary>Sub-object that matches the PCMH Insurance Plan on InsurancePlanUid column.</summary>
        [Newtonsoft.Json.JsonIgnore]
        public Guid InsurancePlanUid;

        /// <summary>Required.  String.  Unique identifier given to the payer by the vendor.</summary>
        public string VendorPayerId;

        /// <summary>Required.  String.  The main identifying name for this payer.</summary>
        public string Name;

        /// <summary>Required.  String.  The first line of the street address.</summary>
        public string AddressLine1;

        /// <summary>Required.  String.  The second lineof the street address if necessary.</summary>
        public string AddressLine2;

        /// <summary>Required.  String.  The city/town.</summary>
        public string City;

        /// <summary>Required.  String.  The state or province.</summary>
        public string StateProvince;

        /// <summary>Required.  String.  The ZIP/postal code, five- or nine-digit.</summary>
        public string PostalCode;

        /// <summary>Required.  String.  The phone number.</summary>
        public string Phone;

        /// <summary>Optional.  String.  The fax number.</summary>
        public string Fax;

        /// <summary>Optional.  String.  The vendor ID of the user who created or modified this plan. </summary>
        public string VendorModifyUserId;

        /// <summary>Required. String.  The date and time at which this plan was created or modified, International Time.</summary>
        public string VendorModifyDate;
        /// <summary>Required.  The DataSourceID provided in the AddDataSource call.</summary>
        public string VendorID;

        #region OVERRIDES
        /// <summary>
        /// The log line holds only the name and the address parts. It carries no identifier, so two
        /// payers with the same name and address log the same text.
        /// </summary>
        public override string DiagnosticMessage()
        {
            return $"Payer({Name}) City({City}) State({StateProvince}) Zip({PostalCode}) Address({AddressLine1}) ";
        }

        /// <summary>
        /// The returned Guid is the local InsurancePlanUid, which is never serialized. It is
        /// Guid.Empty if the field was never set.
        /// </summary>
        public override Guid? MessageObjectId()
        {
            return InsurancePlanUid;
        }

        public override string MessageName()
        {
            return "SavePayer";
        }

        public override string MessageCategory()
        {
            return "BootstrapReferenceData";
        }

        /// <summary>
        /// The path must agree with MessageCategory and MessageName.
        /// </summary>
        public override string WebApiDirectory()
        {
            return "api/BootstrapReferenceData/SavePayer";
        }
        #endregion
    }
}
