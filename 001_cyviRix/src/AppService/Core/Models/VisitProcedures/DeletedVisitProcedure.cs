/*
 * Reports two flags after a visit procedure is deleted: immunizations removed and IsEM.
 */
namespace AppService.Core.Models.VisitProcedures
{
    public class DeletedVisitProcedure
    {
        public bool ImmunizationsRemoved { get; set; }
        public bool IsEM { get; set; }
    }
}
