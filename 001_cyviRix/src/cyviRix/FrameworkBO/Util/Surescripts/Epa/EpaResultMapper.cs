using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Util.Surescripts.Epa
{
    /// <summary>
    /// The ePA status of a prescription as the ePA result reports it.
    /// </summary>
    public static class EpaResultMapper
    {
        public static string Map(RelVisitMedicationBase.ePAStatuss status)
        {
            return status.ToString();
        }
    }
}
