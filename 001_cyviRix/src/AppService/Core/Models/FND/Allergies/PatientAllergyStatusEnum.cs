/*
 * Allergy status: NotAsked (0), NoKnownAllergies (1), or Allergies (2).
 */
namespace AppService.Core.Models.FND.Allergies
{
    public enum PatientAllergyStatusEnum
    {
        NotAsked,
        NoKnownAllergies,
        Allergies
    }
}
