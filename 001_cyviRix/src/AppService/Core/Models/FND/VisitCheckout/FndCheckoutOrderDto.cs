/*
 * One order row of the checkout orders panel: lab name and order code, procedure code, description
 * and ids, ready-to-send and sent flags, and a Technician typed object.
 */
using System;

namespace AppService.Core.Models.FND.VisitCheckout
{
    public class FndCheckoutOrderDto
    {
        public string LabName { get; set; }
        public string OrderCode { get; set; }
        public string ProcedureCode { get; set; }
        public string ProcedureDescription { get; set; }
        public Guid ProcedureId { get; set; }
        public bool ReadyToSend { get; set; }
        public bool Sent { get; set; }
        public object Technician { get; set; }
        public Guid VisitProcedureId { get; set; }
    }
}
