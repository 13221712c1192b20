namespace AppService.Core.Models.VisitProcedures
{
    public class CreatedVisitProcedure
    {
        public object ImmunizationsAdded { get; set; }
        public DeletedVisitProcedure VisitProcedure { get; set; }
    }
}
