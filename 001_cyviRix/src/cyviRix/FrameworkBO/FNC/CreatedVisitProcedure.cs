using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.FNC
{
    /// <summary>The visit procedure a create request added, and whether immunizations came with it.</summary>
    public class CreatedVisitProcedure
    {
        public bool ImmunizationsAdded { get; set; }
        public VisitProcedure VisitProcedure { get; set; }
    }
}
