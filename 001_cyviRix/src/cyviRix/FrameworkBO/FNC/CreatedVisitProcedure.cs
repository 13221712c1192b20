using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.FNC
{
    public class CreatedVisitProcedure
    {
        public bool ImmunizationsAdded { get; set; }
        public VisitProcedure VisitProcedure { get; set; }
    }
}
