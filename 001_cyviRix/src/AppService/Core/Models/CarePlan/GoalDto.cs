/*
 * One care plan goal: Guids for patient, plan, visit, provider, question and answer, time frames
 * for start, end, target and achieved dates, an observation with target values, reviews, and
 * related health concerns.
 */
using System;
using System.Collections.Generic;
using AppService.Core.Models.Common;

namespace AppService.Core.Models.CarePlan
{
    public class GoalDto
    {
        public bool Achieved { get; set; }
        public TimeFrameTypeDto AchievedDateTimeFrame { get; set; }
        public Guid AnswerUid { get; set; }
        public int? Author { get; set; }
        public TimeFrameTypeDto DateToAchieveTimeFrame { get; set; }
        public TimeFrameTypeDto EndDateTimeFrame { get; set; }
        public Guid? GoalUid { get; set; }
        public Guid GroupingUid { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
        public SearchResultObservationDto Observation { get; set; }
        public Guid PatientCarePlanUid { get; set; }
        public Guid PatientGoalHistoryUid { get; set; }
        public Guid PatientUid { get; set; }
        public Guid? ProviderUid { get; set; }
        public Guid QuestionUid { get; set; }
        public string ReasonForDelete { get; set; }
        /// <summary>
        /// Holds health concern GroupingUid values, the reverse of
        /// HealthConcernDto.RelatedGoalGroupingUids.
        /// </summary>
        public List<Guid> RelatedHealthConcernGroupingUids { get; set; }
        public List<GoalReviewDto> Reviews { get; set; }
        public TimeFrameTypeDto StartDateTimeFrame { get; set; }
        public GoalObservationValueDto Values { get; set; }
        public DateTime? VisitDate { get; set; }
        public Guid VisitId { get; set; }
    }
}
