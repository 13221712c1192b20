namespace AppService.Core.Models.ChargeTicket
{
    public class ChargeTicketModifierDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
