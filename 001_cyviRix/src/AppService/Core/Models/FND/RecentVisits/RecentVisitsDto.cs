/*
 * Both members are typed object, so no shape is fixed here.
 */
namespace AppService.Core.Models.FND.RecentVisits
{
    public class RecentVisitsDto
    {
        public object CacheLimit { get; set; }
        public object RecentVisitDtos { get; set; }
    }
}
