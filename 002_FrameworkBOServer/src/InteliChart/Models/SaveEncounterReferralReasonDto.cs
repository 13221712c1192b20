/*
 * One free-text referral reason for an encounter, identified by vendor ID.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class SaveEncounterReferralReasonDto : VendorIdBase
    {
        public string VendorEncounterId;
        public string VendorEncounterReferralReasonId;
        public string VendorModifyUserId;
        public string VendorModifyDate;
        public string Reason;
    }
}
