/*
 * Billing panel data for visit checkout: the visit date, EMProcedures as OrderServiceDetailDto
 * items, the visit's superbills, and an EMReminder typed object.
 */
using System;
using System.Collections.Generic;
using AppService.Core.Models.FND.DST;

namespace AppService.Core.Models.FND.VisitCheckout
{
    public class FndCheckoutBillingPanelDto
    {
        public List<OrderServiceDetailDto> EMProcedures { get; set; }
        public object EMReminder { get; set; }
        public List<FndCheckoutSuperbillDto> Superbills { get; set; }
        public DateTime VisitDate { get; set; }
    }
}
