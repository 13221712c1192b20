/*
 * Pairs a visit procedure business object with its Guid, plus two untyped fields named alpha and
 * imo.
 */
using AppService.Core.Models.FND.History;

namespace AppService.Core.Models.FND.DPN
{
    public class VisitProcedureOrderAction
    {
        public cyviRix.Prm.BusinessObject.VisitProcedure VisitProcedure { get; set; }
        public System.Guid VisitProcedureUid { get; set; }
        public object alpha { get; set; }
        public object imo { get; set; }
    }
}
