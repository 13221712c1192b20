namespace AppService.Core.Models.FND.FndVisitProcedure
{
    public class CreatedVisitProcedureResultDto
    {
        public object ImmunizationsChanged { get; set; }
    }
}
