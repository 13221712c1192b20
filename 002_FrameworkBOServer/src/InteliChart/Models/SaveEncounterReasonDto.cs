/*
 * One free-text encounter reason with the user and date of its last change.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class SaveEncounterReasonDto : VendorIdBase
    {
        public string VendorModifyUserId;
        public string VendorModifyDate;
        public string VendorEncounterReasonId;
        public string VendorEncounterId;
        public string Reason;
    }
}
