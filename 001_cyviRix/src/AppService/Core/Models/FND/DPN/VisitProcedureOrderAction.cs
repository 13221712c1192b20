namespace AppService.Core.Models.FND.DPN
{
    public class VisitProcedureOrderAction
    {
        public object VisitProcedure { get; set; }
        public string VisitProcedureUid { get; set; }
    }
}
