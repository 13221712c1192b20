/*
 * Provider identity payload: NPI, name and linked vendor user.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class SaveProviderDto : VendorIdBase
    {
        public string VendorProviderId { get; set; }
        public string NPI { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string VendorUserId { get; set; }
        public string VendorModifyDate { get; set; }
    }
}
