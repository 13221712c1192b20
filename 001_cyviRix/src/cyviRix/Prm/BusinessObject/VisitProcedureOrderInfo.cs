using System;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>The order data of a visit procedure (VisitProcedure.OrderInfo): when it was ordered and the technician.</summary>
    public class VisitProcedureOrderInfo : MessageDataXml
    {
        public DateTime? OrderDate { get; set; }
        public string Technician { get; set; }
    }
}
