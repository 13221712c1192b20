/*
 * Declares no members, so an instance carries no data.
 */
namespace AppService.Core.Models.LabResults
{
    public class ObservationValueDto
    {
    }
}
