/*
 * Manages care-plan health concern rows through the shared history base. Every add goes through
 * AddHealthConcern, so each list-based variant is a plain concern row plus one source key. Field
 * changes go through the base Update and return the row to keep using. The three link methods
 * replace a relation set and report through changed whether anything differed. A null key list on
 * those methods means no change, which lets callers update only the relations they have.
 */
using System;
using System.Collections.Generic;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory
{
    /// <summary>
    /// The health concerns of a care plan (PatientCP_HealthConcernHistory rows, one group per concern), free text or
    /// taken from a list (health concerns, diseases, history answers or questions), with their links to observation
    /// items, problems and history answers.
    /// </summary>
    public class HealthConcernsHistoryUtility : HistoryUtility<PatientCP_HealthConcernHistory>
    {
        /// <summary>
        /// Passes no visit and no restricted visits, so concerns are not tied to a visit. The user
        /// is kept in UserUid for row changes.
        /// </summary>
        public HealthConcernsHistoryUtility(Guid ownerUid, string ownerColumn, NeoDate asOfDate, ObjectContext objectContext, Guid? userUid = null)
            : base(ownerUid, ownerColumn, Guid.Empty, asOfDate, objectContext, null)
        {
            UserUid = userUid;
        }

        public PatientCP_HealthConcernHistory AddHealthConcern(string concern)
        {
            // CreateRow decides the group. Unlike goals and interventions, the add methods here
            // take no group to join.
            PatientCP_HealthConcernHistory row = CreateRow();
            row.Concern = concern;
            return row;
        }

        public PatientCP_HealthConcernHistory AddHealthConcernForListHealthConcern(string concern, Guid healthConcernUid)
        {
            PatientCP_HealthConcernHistory row = AddHealthConcern(concern);
            // Each list variant sets exactly one source key and leaves the other source keys as
            // CreateRow left them.
            row.CP_HealthConcernUid = healthConcernUid;
            return row;
        }

        public PatientCP_HealthConcernHistory AddHealthConcernForListDisease(string concern, Guid diseaseUid)
        {
            PatientCP_HealthConcernHistory row = AddHealthConcern(concern);
            row.DiseaseUid = diseaseUid;
            return row;
        }

        public PatientCP_HealthConcernHistory AddHealthConcernForListAnswer(string concern, Guid answerUid)
        {
            PatientCP_HealthConcernHistory row = AddHealthConcern(concern);
            row.AnswerUid = answerUid;
            return row;
        }

        public PatientCP_HealthConcernHistory AddHealthConcernForListQuestion(string concern, Guid questionUid)
        {
            PatientCP_HealthConcernHistory row = AddHealthConcern(concern);
            row.QuestionUid = questionUid;
            return row;
        }

        public PatientCP_HealthConcernHistory UpdateConcern(PatientCP_HealthConcernHistory item, string concern) { return Update(item, r => r.Concern, (r, v) => r.Concern = v, concern); }
        /// <summary>
        /// StatusUid takes a non-nullable Guid, so the status can be changed through this method
        /// but not set to null.
        /// </summary>
        public PatientCP_HealthConcernHistory UpdateStatus(PatientCP_HealthConcernHistory item, Guid statusUid) { return Update(item, r => r.StatusUid, (r, v) => r.StatusUid = v, statusUid); }
        public PatientCP_HealthConcernHistory UpdateIsRisk(PatientCP_HealthConcernHistory item, bool isRisk) { return Update(item, r => r.IsRisk, (r, v) => r.IsRisk = v, isRisk); }
        public PatientCP_HealthConcernHistory UpdateNotes(PatientCP_HealthConcernHistory item, string notes) { return Update(item, r => r.Notes, (r, v) => r.Notes = v, notes); }

        public int DeleteCarePlanConcernHistoryFromDb(Guid patientUid, Guid carePlanUid, Guid concernHistoryUid, Guid groupingUid, string connectString)
        {
            return DeleteHistoryFromDb("DeleteCarePlanConcernHistory", "@PatientCP_HealthConcernHistoryUid", patientUid, carePlanUid, concernHistoryUid, groupingUid, connectString);
        }

        /// <summary>Links the concern to exactly the observation items given; null leaves the links as they are.</summary>
        public PatientCP_HealthConcernHistory UpdateRelatedObservationItems(PatientCP_HealthConcernHistory item, IList<PatientCP_HealthConcernHistory> groupRows,
            IEnumerable<Guid> observationItemUids, out bool changed)
        {
            // The && short-circuits: with a null list SetLinks is never called and changed is
            // false. An empty list still reaches SetLinks and means exactly no links.
            changed = observationItemUids != null
                && SetLinks<RelPatientCP_HealthConcern_ObservationItem>(item, "PatientCP_HealthConcernHistoryUid", "ObservationItemUid", observationItemUids);
            return item;
        }

        /// <summary>Links the concern to the current rows of exactly the problems given (by their groups); null leaves the links.</summary>
        public PatientCP_HealthConcernHistory UpdateRelatedPatientProblemDiagnosis(PatientCP_HealthConcernHistory item, IList<PatientCP_HealthConcernHistory> groupRows,
            IEnumerable<Guid> problemGroupingUids, out bool changed)
        {
            // Problem groups become their current PatientProblemDiagnosisHistory row keys before
            // linking, so each link names one problem version. A null list skips both the lookup
            // and SetLinks.
            changed = problemGroupingUids != null
                && SetLinks<RelPatientCP_HealthConcern_PatientProblemDiagnosis>(item, "PatientCP_HealthConcernHistoryUid", "PatientProblemDiagnosisHistoryUid",
                    CurrentRowKeys<PatientProblemDiagnosisHistory>(problemGroupingUids));
            return item;
        }

        /// <summary>Links the concern to exactly the history answers given; null leaves the links as they are.</summary>
        public PatientCP_HealthConcernHistory UpdateRelatedPatientHistory(PatientCP_HealthConcernHistory item, IList<PatientCP_HealthConcernHistory> groupRows,
            IEnumerable<Guid> patientHistoryDetailUids, out bool changed)
        {
            // History detail keys are linked as given, with no current-row lookup, unlike the
            // problem links.
            changed = patientHistoryDetailUids != null
                && SetLinks<RelPatientCP_HealthConcern_PatientHistory>(item, "PatientCP_HealthConcernHistoryUid", "PatientHistoryDetailUid", patientHistoryDetailUids);
            return item;
        }
    }
}
