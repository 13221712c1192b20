using cyviRix.Prm.BusinessObject;

namespace AppService.Core.Models.VisitProcedures
{
    public class CreatedVisitProcedure
    {
        public object ImmunizationsAdded { get; set; }
        public VisitProcedure VisitProcedure { get; set; }
    }
}
