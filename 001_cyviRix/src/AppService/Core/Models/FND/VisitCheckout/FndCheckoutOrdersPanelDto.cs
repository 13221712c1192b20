/*
 * Orders panel data for visit checkout: the visit date, the order rows, lab and laboratory warning
 * messages and technician, a mark-all-ready flag, and whether to send a task message to the listed
 * users. SortOrderingsDetails is typed object, so its shape is not fixed here.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.FND.VisitCheckout
{
    public class FndCheckoutOrdersPanelDto
    {
        public string LabOrderWarningMessage { get; set; }
        public string LabTechnician { get; set; }
        public string LaboratoryWarningMessage { get; set; }
        public bool MarkAllOrdersReadyToSend { get; set; }
        public bool SendOrderTaskMessage { get; set; }
        public List<Guid> SendOrderTaskUsers { get; set; }
        public object SortOrderingsDetails { get; set; }
        public DateTime VisitDate { get; set; }
        public List<FndCheckoutOrderDto> orders { get; set; }
    }
}
