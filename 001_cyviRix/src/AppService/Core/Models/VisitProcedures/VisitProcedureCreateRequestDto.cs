namespace AppService.Core.Models.VisitProcedures
{
    public class VisitProcedureCreateRequestDto
    {
        public VisitProcedureCreateDto CreateDto { get; set; }
        public AppService.Core.Models.Lists.ProcedureDto Procedure { get; set; }
    }
}
