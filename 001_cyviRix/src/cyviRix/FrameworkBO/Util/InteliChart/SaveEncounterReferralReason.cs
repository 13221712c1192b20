using System;

namespace cyviRix.FrameworkBO.Util.InteliChart
{
    /// <summary>
    /// Data template for API method:
    /// POST api/BootstrapClinicalData/SaveEncounterReferralReason  -- Creates EncounterReferralReason
    /// </summary>
    public class SaveEncounterReferralReason : VendorID
    {
        /// <summary>
        /// The referral key is local-only and serves as the message object id. The remote side
        /// links the reason through VendorEncounterId.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Guid PatientReferralUid;   // NOT a part of the resource       

        /// <summary>Required string.  ID of the visit the referral belonged to.</summary>
        public string VendorEncounterId;

        /// <summary>Required string.  Unique ID of the Reason entry.</summary>
        public string VendorEncounterReferralReasonId;

        /// <summary>Required string.  Vendor ID of the User who ordered the referral.</summary>
        public string VendorModifyUserId;

        /// <summary>Required string.  Date the Reason entry was created, in International time.</summary>
        public string VendorModifyDate;
        /// <summary>Required string.  Free text description of the reason for the referral.</summary>
        public string Reason;

        #region OVERRIDES
        /// <summary>
        /// The log line holds only the local referral Guid.
        /// </summary>
        public override string DiagnosticMessage()
        {
            return $"SaveEncounterReferralReason on PatientReferral(Id:{PatientReferralUid})";
        }

        public override string MessageCategory()
        {
            return "BootstrapClinicalData";
        }

        public override string MessageName()
        {
            return "SaveEncounterReferralReason";
        }

        /// <summary>
        /// This returns PatientReferralUid, not a visit Guid, unlike the other encounter messages.
        /// </summary>
        public override Guid? MessageObjectId()
        {
            return PatientReferralUid;
        }

        public override string WebApiDirectory()
        {
            return "api/BootstrapClinicalData/SaveEncounterReferralReason";
        }
        #endregion
    }

}
