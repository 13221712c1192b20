namespace cyviRix.Prm.BusinessObject
{
    /// <summary>A diagnosis code with its descriptions, whatever row or note it comes from.</summary>
    public interface IDiagnosis
    {
        string Code { get; }
        DiagnosisCodeType CodeType { get; }
        string Code9 { get; }
        string Code10 { get; }
        string CodeDescription { get; }
        string FullDescription { get; }
    }
}
