namespace AppService.Core.Models.Financials.Clearinghouse.eMedix
{
    public class ResponseCodeDto
    {
    }
}
