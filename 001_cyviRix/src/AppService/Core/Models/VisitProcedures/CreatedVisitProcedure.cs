using cyviRix.Prm.BusinessObject;

namespace AppService.Core.Models.VisitProcedures
{
    public class CreatedVisitProcedure
    {
        public bool ImmunizationsAdded { get; set; }
        public VisitProcedure VisitProcedure { get; set; }
    }
}
