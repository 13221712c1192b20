/*
 * One goal review, linked to its goal by GoalGroupingUid, with visit, comments, achieved flag and
 * creation time.
 */
using System;

namespace AppService.Core.Models.CarePlan
{
    public class GoalReviewDto
    {
        public bool Achieved { get; set; }
        public string Comments { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public Guid GoalGroupingUid { get; set; }
        public Guid GroupingUid { get; set; }
        public Guid ReviewUid { get; set; }
        public Guid VisitId { get; set; }
    }
}
