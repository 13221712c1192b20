/*
 * Declares no members, so an instance serializes to an empty object.
 */
namespace AppService.Core.Models.Medication
{
    public class MedicationVisitInfoDto
    {
    }
}
