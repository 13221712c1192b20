/*
 * Links a provider to a location; IsDeleted removes the link when true.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class SaveProviderLocationDto : VendorIdBase
    {
        public string VendorProviderId { get; set; }
        public string VendorLocationId { get; set; }
        public string VendorUserId { get; set; }
        public string VendorModifyDate { get; set; }
        public bool IsDeleted { get; set; }
    }
}
