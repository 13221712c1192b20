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
        Requested,
        RequestedGeneric,
        Generic,
        GenericBrandUndetermined,
        Preferred,
        Unspecified,
        /// <summary>The formulary's codes for the same roles: ALT an alternative, GEN the generic, TA a therapeutic alternative.</summary>
        ALT = Alternative,
        GEN = Generic,
        TA = AlternativeSubstitute,
    }
}
