namespace AppService.Core.Models.Surescripts
{
    /// <summary>
    /// A medication offered among the choices of a formulary or benefit check (the RFS and PMBC medications), by its role.
    /// </summary>
    public interface CyviRixtionAlternative
    {
        MedicationAlternativeTypeEnum MedicationAlternativeType { get; }
    }
}
