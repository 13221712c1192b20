/*
 * Declares no members, so an instance carries no data.
 */
namespace AppService.Core.Models.Medication
{
    public class DrugScreeningResultDto
    {
    }
}
