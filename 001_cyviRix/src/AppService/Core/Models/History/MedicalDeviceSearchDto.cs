/*
 * Declares no members, so an instance carries no data.
 */
namespace AppService.Core.Models.History
{
    public class MedicalDeviceSearchDto
    {
    }
}
