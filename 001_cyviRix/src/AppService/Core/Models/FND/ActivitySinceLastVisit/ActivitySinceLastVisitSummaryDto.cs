/*
 * Summary text of activity since the last visit, with a flag saying whether there is any.
 */
namespace AppService.Core.Models.FND.ActivitySinceLastVisit
{
    public class ActivitySinceLastVisitSummaryDto
    {
        public string Content { get; set; }
        public bool HasValue { get; set; }
    }
}
