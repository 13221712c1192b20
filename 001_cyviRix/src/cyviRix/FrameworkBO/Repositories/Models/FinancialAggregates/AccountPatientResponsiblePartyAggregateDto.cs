namespace cyviRix.FrameworkBO.Repositories.Models.FinancialAggregates
{
    /// <summary>
    /// Balance aggregate of an account's patient responsible party.
    /// </summary>
    public class AccountPatientResponsiblePartyAggregateDto
    {
        public decimal PatientBalance { get; set; }
    }
}
