/*
 * Callback payload carrying only the vendor's statement ID string.
 */
namespace AppService.Core.Models.InteliChart
{
    public class SendStatementDataCallbackDto
    {
        public string VendorStatementId { get; set; }
    }
}
