/*
 * Two integer sort keys, alpha and imo, both defaulting to zero.
 */
namespace AppService.Core.Models.FND
{
    public class IplSortOrder
    {
        public int alpha { get; set; }
        public int imo { get; set; }
    }
}
