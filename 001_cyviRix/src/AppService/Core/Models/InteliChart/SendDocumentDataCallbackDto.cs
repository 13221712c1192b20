/*
 * Callback payload carrying only the vendor's document ID string.
 */
namespace AppService.Core.Models.InteliChart
{
    public class SendDocumentDataCallbackDto
    {
        public string VendorDocumentId { get; set; }
    }
}
