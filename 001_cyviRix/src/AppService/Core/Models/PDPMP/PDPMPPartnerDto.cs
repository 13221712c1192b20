/*
 * Holds States as object, so the type does not fix its shape.
 */
namespace AppService.Core.Models.PDPMP
{
    public class PDPMPPartnerDto
    {
        public object States { get; set; }
    }
}
