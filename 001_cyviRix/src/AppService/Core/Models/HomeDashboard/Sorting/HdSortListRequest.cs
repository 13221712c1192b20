/*
 * Declares no members, so an instance carries no data.
 */
namespace AppService.Core.Models.HomeDashboard.Sorting
{
    public class HdSortListRequest
    {
    }
}
