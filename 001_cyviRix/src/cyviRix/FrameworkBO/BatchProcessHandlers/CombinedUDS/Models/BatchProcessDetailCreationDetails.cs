namespace cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Models
{
    /// <summary>
    /// What the creation of one batch process detail produced.
    /// </summary>
    public class BatchProcessDetailCreationDetails
    {
    }
}
