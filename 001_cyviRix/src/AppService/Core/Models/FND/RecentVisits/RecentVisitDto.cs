/*
 * Has no members, so an instance holds no values.
 */
namespace AppService.Core.Models.FND.RecentVisits
{
    public class RecentVisitDto
    {
    }
}
