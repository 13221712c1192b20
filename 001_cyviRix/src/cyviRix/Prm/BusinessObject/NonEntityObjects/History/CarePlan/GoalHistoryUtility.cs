/*
 * Manages care-plan goal rows through the shared history base. The constructor binds owner, date,
 * context and user; AddGoal creates rows; each Update method routes one field through the base's
 * Update or UpdateTimeFrame; and the link method replaces a relation set. Callers must keep using
 * the row each update returns, since it may be a new version rather than the one passed in. Review
 * utilities for a goal are created here, so they share this utility's date, context and user.
 */
using System;
using System.Collections.Generic;
using AppService.Core.Models.Common;
using cyviRix.Prm.BusinessObject.NonEntityObjects.History.CarePlan.Reviews;
using cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.History.CarePlan
{
    /// <summary>
    /// The goals of a care plan (PatientCP_GoalHistory rows, one group per goal). Each update returns the row that
    /// holds the value: the same row when nothing changed or the row may be changed in place, else a new version.
    /// </summary>
    public class GoalHistoryUtility : HistoryUtility<PatientCP_GoalHistory>
    {
        /// <summary>
        /// Guid.Empty goes in the visit position and null as the restricted visits, so goals are
        /// not tied to a visit. The user is kept in UserUid for later row changes.
        /// </summary>
        public GoalHistoryUtility(Guid ownerUid, string ownerColumn, NeoDate asOfDate, ObjectContext objectContext, Guid? userUid = null)
            : base(ownerUid, ownerColumn, Guid.Empty, asOfDate, objectContext, null)
        {
            UserUid = userUid;
        }

        /// <summary>The reviews of one goal (its key as the goal row's PK gives it), on the same date.</summary>
        public GoalReviewHistoryUtility CreateGoalReviewHistoryUtility(string goalPk)
        {
            // goalPk must be a Guid string, or new Guid throws. The reviews are owned through the
            // PatientCP_GoalHistoryUid column and use this utility's asOfDate, objectContext and
            // UserUid.
            return new GoalReviewHistoryUtility(new Guid(goalPk), "PatientCP_GoalHistoryUid", asOfDate, objectContext, UserUid);
        }

        /// <summary>A new goal; its group is the one given (the goal of the list it comes from) or a new one.</summary>
        public PatientCP_GoalHistory AddGoal(string name, Guid groupingUid)
        {
            PatientCP_GoalHistory goal = CreateRow();
            // With Guid.Empty, the row keeps the group CreateRow gave it, which starts a new goal
            // group.
            if (groupingUid != Guid.Empty)
            {
                goal.GroupingUid = groupingUid;
            }
            // Name is set directly rather than through UpdateName, so no versioning logic runs for
            // a row that is new.
            goal.Name = name;
            return goal;
        }

        /// <summary>
        /// Each Update method hands a getter, a setter and the new value for one field to the base
        /// Update, which returns either the same row or a new version. The caller must continue
        /// with the returned row.
        /// </summary>
        public PatientCP_GoalHistory UpdateAuthor(PatientCP_GoalHistory item, PatientCP_GoalHistoryBase.Authors author) { return Update(item, r => r.Author, (r, v) => r.Author = v, author); }
        public PatientCP_GoalHistory UpdateName(PatientCP_GoalHistory item, string name) { return Update(item, r => r.Name, (r, v) => r.Name = v, name); }
        public PatientCP_GoalHistory UpdateGoalValue(PatientCP_GoalHistory item, string goalValue) { return Update(item, r => r.GoalValue, (r, v) => r.GoalValue = v, goalValue); }
        public PatientCP_GoalHistory UpdateOperator(PatientCP_GoalHistory item, PatientCP_GoalHistoryBase.Operators op) { return Update(item, r => r.Operator, (r, v) => r.Operator = v, op); }
        public PatientCP_GoalHistory UpdateValue1(PatientCP_GoalHistory item, double? value) { return Update(item, r => r.Value1, (r, v) => r.Value1 = v, value); }
        public PatientCP_GoalHistory UpdateValue2(PatientCP_GoalHistory item, double? value) { return Update(item, r => r.Value2, (r, v) => r.Value2 = v, value); }
        /// <summary>
        /// The four time-frame updates pass only a selector for the time-frame property to
        /// UpdateTimeFrame. Unlike interventions, no date column is written alongside.
        /// </summary>
        public PatientCP_GoalHistory UpdateAchievedDateTimeFrame(PatientCP_GoalHistory item, TimespanControlProperties properties) { return UpdateTimeFrame(item, r => r.AchievedDateTimeFrame, properties); }
        public PatientCP_GoalHistory UpdateDateToAchieveTimeFrame(PatientCP_GoalHistory item, TimespanControlProperties properties) { return UpdateTimeFrame(item, r => r.DateToAchieveTimeFrame, properties); }
        public PatientCP_GoalHistory UpdateStartDateTimeFrame(PatientCP_GoalHistory item, TimespanControlProperties properties) { return UpdateTimeFrame(item, r => r.StartDateTimeFrame, properties); }
        public PatientCP_GoalHistory UpdateEndDateTimeFrame(PatientCP_GoalHistory item, TimespanControlProperties properties) { return UpdateTimeFrame(item, r => r.EndDateTimeFrame, properties); }
        public PatientCP_GoalHistory UpdateProviderUid(PatientCP_GoalHistory item, Guid? providerUid) { return Update(item, r => r.ProviderUid, (r, v) => r.ProviderUid = v, providerUid); }
        public PatientCP_GoalHistory UpdateObservationItemUid(PatientCP_GoalHistory item, Guid? observationItemUid) { return Update(item, r => r.ObservationItemUid, (r, v) => r.ObservationItemUid = v, observationItemUid); }
        /// <summary>
        /// QuestionUid and AnswerUid take non-nullable Guids, so these two cannot be set to null
        /// here, unlike ProviderUid or GoalUid.
        /// </summary>
        public PatientCP_GoalHistory UpdateQuestionUid(PatientCP_GoalHistory item, Guid questionUid) { return Update(item, r => r.QuestionUid, (r, v) => r.QuestionUid = v, questionUid); }
        public PatientCP_GoalHistory UpdateAnswerUid(PatientCP_GoalHistory item, Guid answerUid) { return Update(item, r => r.AnswerUid, (r, v) => r.AnswerUid = v, answerUid); }
        public PatientCP_GoalHistory UpdateGoalUid(PatientCP_GoalHistory item, Guid? goalUid) { return Update(item, r => r.GoalUid, (r, v) => r.GoalUid = v, goalUid); }
        public PatientCP_GoalHistory UpdateNotes(PatientCP_GoalHistory item, string notes) { return Update(item, r => r.Notes, (r, v) => r.Notes = v, notes); }

        /// <summary>
        /// Passes the patient, care plan, row and group keys and the connection string to the base
        /// delete, with the routine and key parameter names for goals. The base's int result is
        /// returned unchanged.
        /// </summary>
        public int DeleteCarePlanGoalHistoryFromDb(Guid patientUid, Guid carePlanUid, Guid goalHistoryUid, Guid groupingUid, string connectString)
        {
            return DeleteHistoryFromDb("DeleteCarePlanGoalHistory", "@PatientCP_GoalHistoryUid", patientUid, carePlanUid, goalHistoryUid, groupingUid, connectString);
        }

        /// <summary>Links the goal to the current rows of exactly the health concerns given (by their groups).</summary>
        public PatientCP_GoalHistory UpdateRelatedHealthConcerns(PatientCP_GoalHistory item, List<Guid> healthConcernGroupingUids, out bool changed)
        {
            // The concern groups are first turned into their current row keys, so each link names
            // one concern version. changed reports whether SetLinks altered the set; the goal row
            // itself is returned as passed.
            changed = SetLinks<RelPatientCP_Goal_PatientCP_HealthConcern>(item, "PatientCP_GoalHistoryUid", "PatientCP_HealthConcernHistoryUid",
                CurrentRowKeys<PatientCP_HealthConcernHistory>(healthConcernGroupingUids));
            return item;
        }
    }
}
