using System;
using System.Collections.Generic;

namespace AppService.Core.Models.FND.VisitCheckout
{
    public class FndCheckoutBillingPanelDto
    {
        public List<AppService.Core.Models.FND.DST.OrderServiceDetailDto> EMProcedures { get; set; }
        public object EMReminder { get; set; }
        public List<FndCheckoutSuperbillDto> Superbills { get; set; }
        public DateTime VisitDate { get; set; }
    }
}
