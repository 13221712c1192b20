namespace cyviRix.FrameworkBO.Repositories.Models.FinancialAggregates
{
    /// <summary>
    /// Balance aggregate of one patient.
    /// </summary>
    public class PatientAggregateDto
    {
    }
}
