/*
 * Wraps a procedure item with a display order; Item defaults to a new
 * ChargeTicketOrderServiceDetailDto rather than null.
 */
using AppService.Core.Models.ChargeTicket;

namespace cyviRix.FrameworkBO.ChargeTicket
{
    public class SortableChargeTicketProcItemDto
    {
        public IChargeTicketProcItemDto Item { get; set; } = new ChargeTicketOrderServiceDetailDto();
        public int DisplayOrder { get; set; }
    }
}
