/*
 * Provider-to-practice link payload, with its residency flag and DEA value.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class SavePracticeProviderDto : VendorIdBase
    {
        public string VendorProviderId { get; set; }
        public bool IsDeleted { get; set; }
        public string VendorModifyDate { get; set; }
        public bool IsResident { get; set; }
        public string DEA { get; set; }
        public string VendorPracticeId { get; set; }
    }
}
