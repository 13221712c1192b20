namespace cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Models
{
    /// <summary>
    /// The parameters a user submitted for a combined UDS batch.
    /// </summary>
    public class CombinedUDSParameters
    {
    }
}
