namespace AppService.Core.Models.VisitProcedures
{
    public class VisitProcedureCreateValidationRequestDto
    {
        public bool IsAllowDuplicates { get; set; }
        public bool IsServicePerformed { get; set; }
        public AppService.Core.Models.Lists.ProcedureDto Procedure { get; set; }
    }
}
