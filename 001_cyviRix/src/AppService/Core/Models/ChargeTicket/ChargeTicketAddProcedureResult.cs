using System;
using System.Collections.Generic;

namespace AppService.Core.Models.ChargeTicket
{
    public class ChargeTicketAddProcedureResult
    {
        public object AddedSOCodes { get; set; }
        public List<Guid> AddedSOIds { get; set; }
        public object AddedSPCodes { get; set; }
        public List<Guid> AddedSPIds { get; set; }
        public List<string> Errors { get; set; }
        public bool ImmunizationsChanged { get; set; }
        public List<string> SOsAddedMessages { get; set; }
        public List<string> SPsAddedMessages { get; set; }
        public bool ShouldRunDrugScreening { get; set; }
    }
}
