namespace cyviRix.Prm.BusinessObject
{
    /// <summary>A diagnosis that also carries its HCC risk-adjustment factor.</summary>
    public interface IDiagnosisHcc : IDiagnosis
    {
        decimal? HccCommunityFactorsNull { get; }
    }
}
