/*
 * Pairs the create options with the procedure being added to a visit.
 */
using AppService.Core.Models.Lists;

namespace AppService.Core.Models.VisitProcedures
{
    public class VisitProcedureCreateRequestDto
    {
        public VisitProcedureCreateDto CreateDto { get; set; }
        public ProcedureDto Procedure { get; set; }
    }
}
