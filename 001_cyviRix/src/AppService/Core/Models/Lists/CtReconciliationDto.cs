/*
 * Declares no members, so an instance holds no data.
 */
namespace AppService.Core.Models.Lists
{
    public class CtReconciliationDto
    {
    }
}
