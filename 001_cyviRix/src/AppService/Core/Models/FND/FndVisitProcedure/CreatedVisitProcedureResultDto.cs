/*
 * Result of creating a visit procedure: HasValue plus an immunizations-changed flag.
 */
namespace AppService.Core.Models.FND.FndVisitProcedure
{
    public class CreatedVisitProcedureResultDto
    {
        public bool HasValue { get; set; }
        public bool ImmunizationsChanged { get; set; }
    }
}
