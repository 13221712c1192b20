/*
 * Result of deleting a visit procedure: HasValue plus an immunizations-changed flag.
 */
namespace AppService.Core.Models.FND.FndVisitProcedure
{
    public class DeletedVisitProcedureResultDto
    {
        public bool HasValue { get; set; }
        public bool ImmunizationsChanged { get; set; }
    }
}
