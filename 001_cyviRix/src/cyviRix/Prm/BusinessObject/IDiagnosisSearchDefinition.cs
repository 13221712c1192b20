namespace cyviRix.Prm.BusinessObject
{
    /// <summary>A definition of diagnosis code ranges that a diagnosis is tested against (a reimbursement rule trigger, a search definition row).</summary>
    public interface IDiagnosisSearchDefinition
    {
    }
}
