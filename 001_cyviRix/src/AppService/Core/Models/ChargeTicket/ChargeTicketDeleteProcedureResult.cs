/*
 * Outcome of deleting procedures: errors, SO and SP messages and an immunizations flag; unlike the
 * add result, lists start null.
 */
using System.Collections.Generic;

namespace AppService.Core.Models.ChargeTicket
{
    public class ChargeTicketDeleteProcedureResult
    {
        public List<string> Errors { get; set; }
        public bool ImmunizationsChanged { get; set; }
        public List<string> SOsDeletedMessages { get; set; }
        public List<string> SPsDeletedMessages { get; set; }
    }
}
