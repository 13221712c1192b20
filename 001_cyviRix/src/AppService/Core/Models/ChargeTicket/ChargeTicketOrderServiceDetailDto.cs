namespace AppService.Core.Models.ChargeTicket
{
    public class ChargeTicketOrderServiceDetailDto
    {
    }
}
