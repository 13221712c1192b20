namespace cyviRix.Prm.BusinessObject
{
    /// <summary>A definition of diagnosis code ranges that a diagnosis is tested against (a reimbursement rule trigger, a search definition row).</summary>
    public interface IDiagnosisSearchDefinition
    {
        /// <summary>Whether <paramref name="code"/> falls in the definition.</summary>
        bool Includes(string code);
    }
}
