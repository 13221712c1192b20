namespace AppService.Core.Models.Medication
{
    public enum NormalizedSeverityLevel
    {
        Allergy,
        DuplicateIngredient,
        DuplicateTherapy,
        NoAlert,
        UserDefinedAllergy,
        UserDefinedMedication
    }
}
