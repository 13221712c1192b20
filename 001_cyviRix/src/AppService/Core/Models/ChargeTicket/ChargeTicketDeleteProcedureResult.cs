using System.Collections.Generic;

namespace AppService.Core.Models.ChargeTicket
{
    public class ChargeTicketDeleteProcedureResult
    {
        public List<string> Errors { get; set; }
        public object ImmunizationsChanged { get; set; }
        public object SOsDeletedMessages { get; set; }
        public object SPsDeletedMessages { get; set; }
    }
}
