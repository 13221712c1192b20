namespace AppService.Core.Models.Surescripts
{
    /// <summary>
    /// Role of a medication among the choices offered.
    /// </summary>
    public enum MedicationAlternativeTypeEnum
    {
        Selected,
        Alternative,
        AlternativeSubstitute,
        SubstituteNonFormulary,
    }
}
