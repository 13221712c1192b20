namespace AppService.Core.Models.FND.FndVisitProcedure
{
    public class DeletedVisitProcedureResultDto
    {
        public object ImmunizationsChanged { get; set; }
    }
}
