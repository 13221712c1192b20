/*
 * Manages care-plan intervention rows through the shared history base. Rows are added with a
 * description, fields change through Update and UpdateTimeFrame, and links to goals are replaced
 * as a set. The completion time frame also drives the CompletedDate column, which is written only
 * when the time-frame update produced a new version or the row is still unsaved.
 */
using System;
using System.Collections.Generic;
using AppService.Core.Models.Common;
using cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.History.CarePlan
{
    /// <summary>The interventions of a care plan (PatientCP_InterventionHistory rows, one group per intervention).</summary>
    public class InterventionHistoryUtility : HistoryUtility<PatientCP_InterventionHistory>
    {
        /// <summary>
        /// Passes no visit and no restricted visits, so interventions are not tied to a visit. The
        /// user is kept in UserUid for row changes.
        /// </summary>
        public InterventionHistoryUtility(Guid ownerUid, string ownerColumn, NeoDate asOfDate, ObjectContext objectContext, Guid? userUid = null)
            : base(ownerUid, ownerColumn, Guid.Empty, asOfDate, objectContext, null)
        {
            UserUid = userUid;
        }

        /// <summary>A new intervention, in the group given or a new one.</summary>
        public PatientCP_InterventionHistory AddIntervention(string description, Guid groupingUid)
        {
            PatientCP_InterventionHistory intervention = CreateRow();
            // With Guid.Empty, the row keeps the group CreateRow gave it.
            if (groupingUid != Guid.Empty)
            {
                intervention.GroupingUid = groupingUid;
            }
            intervention.Description = description;
            return intervention;
        }

        public PatientCP_InterventionHistory UpdateDescription(PatientCP_InterventionHistory item, string description) { return Update(item, r => r.Description, (r, v) => r.Description = v, description); }
        public PatientCP_InterventionHistory UpdateNotes(PatientCP_InterventionHistory item, string notes) { return Update(item, r => r.Notes, (r, v) => r.Notes = v, notes); }

        /// <summary>The completion time frame, and the completion date it stands for.</summary>
        public PatientCP_InterventionHistory UpdateCompletedTimeFrame(PatientCP_InterventionHistory item, TimespanControlProperties properties)
        {
            PatientCP_InterventionHistory row = UpdateTimeFrame(item, r => r.CompletedTimeFrame, properties);
            // CompletedDate is written when UpdateTimeFrame returned a different row (a new
            // version), or when the row is still in the Added state. If it returned the same row
            // that is already saved, the date column is left as it was. SetColumn writes by column
            // name rather than through a typed property.
            if (!ReferenceEquals(row, item) || row.Row.RowState == System.Data.DataRowState.Added)
            {
                SetColumn(row, "CompletedDate", properties.CalculatedDateTime);
            }
            return row;
        }

        public int DeleteCarePlanInterventionHistoryFromDb(Guid patientUid, Guid carePlanUid, Guid interventionHistoryUid, Guid groupingUid, string connectString)
        {
            // Passes the keys and the connection string straight to the base delete; its int
            // result is returned as is.
            return DeleteHistoryFromDb("DeleteCarePlanInterventionHistory", "@PatientCP_InterventionHistoryUid", patientUid, carePlanUid, interventionHistoryUid, groupingUid, connectString);
        }

        /// <summary>Links the intervention to the current rows of exactly the goals given (by their groups).</summary>
        public PatientCP_InterventionHistory UpdateRelatedHealthGoals(PatientCP_InterventionHistory item, List<Guid> goalGroupingUids, out bool changed)
        {
            // Goal groups become their current row keys before linking, so each link names one
            // goal version. changed tells whether the stored link set differed.
            changed = SetLinks<RelPatientCP_Goal_PatientCP_Intervention>(item, "PatientCP_InterventionHistoryUid", "PatientCP_GoalHistoryUid",
                CurrentRowKeys<PatientCP_GoalHistory>(goalGroupingUids));
            return item;
        }
    }
}
