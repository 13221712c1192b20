namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// The type decides which table an activity refers to.
    /// </summary>
    public enum CdaPlanOfCareActivityType
    {
        Act = 1,
        Encounter = 2, // refers to 'appointment' table
        Observation = 3, // refers to 'order' table
        Procedure = 4, // refers to 'order' table
        SubstanceAdministration = 5, // medications or immunizations refer to other tables
        /// <summary>
        /// Supply has no handling yet.
        /// </summary>
        Supply = 6 // order or dispensation // not currently supported
    }
}
