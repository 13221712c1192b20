using AppService.Core.Models.FND.History;

namespace AppService.Core.Models.FND.DPN
{
    public class VisitProcedureOrderAction
    {
        public ImmzVisitProcedureDto VisitProcedure { get; set; }
        public string VisitProcedureUid { get; set; }
        public object alpha { get; set; }
        public object imo { get; set; }
    }
}
