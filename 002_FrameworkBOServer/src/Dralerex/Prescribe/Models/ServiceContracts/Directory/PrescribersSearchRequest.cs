/*
 * Adds prescriber filters to SearchRequest: an array of IDs, plus nullable customer and
 * organization IDs.
 */
namespace Dralerex.Prescribe.Models.ServiceContracts.Directory
{
    public class PrescribersSearchRequest : SearchRequest
    {
        public int[] IDs { get; set; }
        public int? CustomerID { get; set; }
        public int? OrganizationID { get; set; }
    }
}
