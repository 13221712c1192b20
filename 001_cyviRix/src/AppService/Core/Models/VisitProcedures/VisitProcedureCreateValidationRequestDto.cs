/*
 * Carries the procedure, whether duplicates are allowed and whether the service is performed, for
 * a check before creating.
 */
using AppService.Core.Models.Lists;

namespace AppService.Core.Models.VisitProcedures
{
    public class VisitProcedureCreateValidationRequestDto
    {
        public bool IsAllowDuplicates { get; set; }
        public bool IsServicePerformed { get; set; }
        public ProcedureDto Procedure { get; set; }
    }
}
