/*
 * Declares no members, so an instance carries nothing beyond its type.
 */
namespace AppService.Core.Models.FND.Allergies
{
    public class PatientAllergyDto
    {
    }
}
