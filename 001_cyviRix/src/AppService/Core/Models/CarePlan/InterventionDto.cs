/*
 * One care plan intervention: description, notes, active and completed dates with a completed time
 * frame, Guids for patient, plan, visit and history record, and related goals by grouping Guid.
 */
using System;
using System.Collections.Generic;
using AppService.Core.Models.Common;

namespace AppService.Core.Models.CarePlan
{
    public class InterventionDto
    {
        public DateTime ActiveDate { get; set; }
        /// <summary>
        /// Not nullable, so an unset completed date reads as DateTime.MinValue.
        /// </summary>
        public DateTime CompletedDate { get; set; }
        public TimeFrameTypeDto CompletedTimeFrame { get; set; }
        public string Description { get; set; }
        public Guid GroupingUid { get; set; }
        public string Notes { get; set; }
        public Guid PatientCarePlanUid { get; set; }
        public Guid PatientInterventionHistoryUid { get; set; }
        public Guid PatientUid { get; set; }
        public string ReasonForDelete { get; set; }
        public List<Guid> RelatedGoalGroupingUids { get; set; }
        public DateTime? VisitDate { get; set; }
        public Guid VisitId { get; set; }
    }
}
