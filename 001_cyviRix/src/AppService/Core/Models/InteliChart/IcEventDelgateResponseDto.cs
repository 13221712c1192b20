/*
 * Response carrying a single vendor identifier string, VendorID.
 */
namespace AppService.Core.Models.InteliChart
{
    public class IcEventDelgateResponseDto
    {
        public string VendorID { get; set; }
    }
}
