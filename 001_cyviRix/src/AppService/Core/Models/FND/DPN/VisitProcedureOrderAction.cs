using System;

namespace AppService.Core.Models.FND.DPN
{
    public class VisitProcedureOrderAction
    {
        public object VisitProcedure { get; set; }
        public Guid VisitProcedureUid { get; set; }
    }
}
