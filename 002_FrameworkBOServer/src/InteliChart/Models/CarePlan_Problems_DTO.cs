/*
 * Declares a flat row DTO that combines problem, concern, goal, observation item and intervention
 * fields under one care plan uid.
 */
using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// One row of IcTransmitted_CarePlan_Problems_View: a care plan problem with one of its goals
    /// and that goal's intervention.
    /// </summary>
    public class CarePlan_Problems_DTO
    {
        public Guid CarePlanUid { get; set; }
        public Guid ProblemDiagnosisGroupingUid { get; set; }
        public string ProblemDiagnosisName { get; set; }
        public string ProblemDiagnosisNotes { get; set; }
        public string ConcernName { get; set; }
        public string ConcernNotes { get; set; }
        public DateTime CreateDate { get; set; }
        public Guid GoalGroupingUid { get; set; }
        public string GoalName { get; set; }
        public string GoalNotes { get; set; }
        /// <summary>
        /// A plain int, so a row whose status was never set reads 0; InterventionStatus below works
        /// the same way.
        /// </summary>
        public int GoalStatus { get; set; }
        /// <summary>
        /// The target date, the operator and both goal values are nullable, so a goal may have none
        /// of them.
        /// </summary>
        public DateTime? DateToAchieve { get; set; }
        public int? GoalOperator { get; set; }
        public decimal? GoalValue1 { get; set; }
        public decimal? GoalValue2 { get; set; }
        public string ObservationItemName { get; set; }
        public string ObservationItemMeasurment { get; set; }
        public string InterventionDescription { get; set; }
        public int InterventionStatus { get; set; }
        /// <summary>
        /// The completion date and the modifying user are nullable, unlike CreateDate above.
        /// </summary>
        public DateTime? InterventionCompletedDate { get; set; }
        public Guid? InterventionModifiedBy { get; set; }
    }
}
