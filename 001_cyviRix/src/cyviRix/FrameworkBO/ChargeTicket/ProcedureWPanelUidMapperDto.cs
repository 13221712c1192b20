/*
 * Pairs a ListProcedure with a panel Guid, which defaults to Guid.Empty, and a display order.
 */
using cyviRix.Prm.BusinessObject;
using System;

namespace cyviRix.FrameworkBO.ChargeTicket
{
    public class ProcedureWPanelUidMapperDto
    {
        public Guid ProcedurePanelUid { get; set; } = Guid.Empty;

        public ListProcedure Procedure { get; set; }

        public int DisplayOrder { get; set; }
    }
}
