using System.Collections.Generic;

namespace AppService.Core.Models.ChargeTicket
{
    public class ChargeTicketAddProcedureResult
    {
        public object AddedSOCodes { get; set; }
        public object AddedSOIds { get; set; }
        public object AddedSPCodes { get; set; }
        public object AddedSPIds { get; set; }
        public List<string> Errors { get; set; }
        public object ImmunizationsChanged { get; set; }
        public object SOsAddedMessages { get; set; }
        public object SPsAddedMessages { get; set; }
        public bool ShouldRunDrugScreening { get; set; }
    }
}
