namespace FrameworkBO.Server.InteliChart.Models
{
    public enum CarePlanStatus
    {
        /// <summary>
        /// Zero is the value when the status is not sent, since it is the enum default.
        /// </summary>
        None = 0, // InteliChart may not send it, so need an enum val for None
        Active = 1,
        Inactive = 2,
        Resolved = 3
    }
}
