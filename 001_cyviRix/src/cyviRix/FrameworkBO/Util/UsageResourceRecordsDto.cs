namespace cyviRix.FrameworkBO.Util
{
    /// <summary>
    /// The telehealth service's usage records, as collected by CollectUsage and stored by the usage repository.
    /// </summary>
    public class UsageResourceRecordsDto
    {
    }
}
