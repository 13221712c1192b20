/*
 * Links one provider, in one function, to an encounter and location for the vendor.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class SaveEncounterCareTeamMemberDto : VendorIdBase
    {
        public string VendorPracticeId;
        public string VendorEncounterId;
        public string VendorProviderId;
        public string VendorEncounterCareTeamId;
        public string VendorLocationId;
        public string FunctionCode;
        public string VendorModifyDate;
    }
}
