/*
 * Adds a vendor person id to VendorIdBase, as a public field rather than a property.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class DeletePersonDto : VendorIdBase
    {
        public string VendorPersonId;

    }
}
