namespace FrameworkBO.Server.InteliChart.Models
{
    // these are lined up with PatientHistory.Severity db seeded values
    public enum CarePlanSeverity
    {
        /// <summary>
        /// Stored values; they must match the seeded severity rows.
        /// </summary>
        Low = 1,
        Medium = 2,
        High = 3
    }
}
