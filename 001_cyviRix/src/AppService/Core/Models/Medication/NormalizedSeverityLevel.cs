namespace AppService.Core.Models.Medication
{
    /// <summary>
    /// One scale for every kind of screening finding, lowest first: a result's overall level is the highest of its
    /// findings' levels (compared with &lt;).
    /// </summary>
    public enum NormalizedSeverityLevel
    {
        NoAlert = 0,
        UserDefinedMedication,
        UserDefinedAllergy,
        Minor,
        DuplicateTherapy,
        DuplicateIngredient,
        Moderate,
        Severe,
        Allergy,
        Contraindicated
    }
}
