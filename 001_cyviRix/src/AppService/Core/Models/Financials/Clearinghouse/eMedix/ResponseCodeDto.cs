/*
 * Carries only the text description of a response code.
 */
namespace AppService.Core.Models.Financials.Clearinghouse.eMedix
{
    public class ResponseCodeDto
    {
        public string Description { get; set; }
    }
}
