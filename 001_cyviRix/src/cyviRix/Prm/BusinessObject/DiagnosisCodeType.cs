namespace cyviRix.Prm.BusinessObject
{
    /// <summary>The code system of a diagnosis code.</summary>
    public enum DiagnosisCodeType
    {
        ICD9,
        ICD10,
    }
}
