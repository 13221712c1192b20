/*
 * One procedure panel of a charge ticket with name, color and its procedures as interface-typed
 * items.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.ChargeTicket
{
    public class ChargeTicketDetailDto
    {
        public string Color { get; set; }
        public string DisplayName { get; set; }
        public Guid ProcedurePanelId { get; set; }
        public List<IChargeTicketProcItemDto> Procedures { get; set; }
    }
}
