using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using AppService.Core.Models.CarePlan;
using cyviRix.FrameworkBO.Interfaces.CarePlan;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.CarePlan
{
    /// <summary>
    /// Care plan reads and the helpers the server's care plan service builds on: the visit date a
    /// change is dated by, new plan rows, list-table links of a health concern, and the messages
    /// a failed delete or relation change returns.
    /// </summary>
    public partial class CarePlanService : ICarePlanService
    {
        /// <summary>
        /// What a health concern is related to, for the detailed audit of a change.
        /// </summary>
        public enum HealthConcernRelations
        {
            Observation,
            ProblemDiagnosis,
            PatientHistory
        }

        /// <summary>
        /// What a goal is related to, for the detailed audit of a change.
        /// </summary>
        public enum GoalRelations
        {
            HealthConcern
        }

        protected const string carePlanNotFound = "The care plan was not found.";
        protected const string carePlanAlreadyMarkedDeleted = "The care plan is already marked deleted.";
        protected const string cannotDeleteCarePlanWithoutReason = "A care plan cannot be deleted without a reason.";
        protected const string healthConcernNotFound = "The health concern was not found.";
        protected const string healthConcernAlreadyMarkedDeleted = "The health concern is already marked deleted.";
        protected const string healthConcernIsNotCurrentHistoryRow = "The health concern is not the current history row.";
        protected const string cannotDeleteHealthConcernWithoutReason = "A health concern cannot be deleted without a reason.";
        protected const string goalNotFound = "The goal was not found.";
        protected const string goalAlreadyMarkedDeleted = "The goal is already marked deleted.";
        protected const string goalIsNotCurrentHistoryRow = "The goal is not the current history row.";
        protected const string cannotDeleteGoalWithoutReason = "A goal cannot be deleted without a reason.";
        protected const string interventionNotFound = "The intervention was not found.";
        protected const string interventionAlreadyMarkedDeleted = "The intervention is already marked deleted.";
        protected const string interventionIsNotCurrentHistoryRow = "The intervention is not the current history row.";
        protected const string cannotDeleteInterventionWithoutReason = "An intervention cannot be deleted without a reason.";
        protected const string goalInterventionMissingIds = "Both the goal and the intervention ids are needed.";
        protected const string goalInterventionAlreadyPresent = "The goal and the intervention are already related.";
        protected const string goalInterventionNotFound = "The relation between the goal and the intervention was not found.";

        /// <summary>
        /// The date of the given visit, which dates the changes made from it.
        /// </summary>
        protected NeoDate GetVisitDate(Guid visitUid, ObjectContext objectContext)
        {
            return new VisitFactory(objectContext).FindObject(visitUid).VisitDate;
        }

        /// <summary>
        /// True when both times fall on the same calendar day.
        /// </summary>
        protected bool SameDay(DateTime first, DateTime second)
        {
            return first.Date == second.Date;
        }

        /// <summary>
        /// Reads the list of T that an XmlSerializer wrote; the root of doc is "ArrayOf" plus T's name.
        /// </summary>
        protected List<T> DeserializeParams<T>(XDocument doc)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(List<T>));
            using (System.Xml.XmlReader reader = doc.CreateReader())
            {
                return (List<T>)serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// True when the list row the concern points at (tableName, tableId) is not the one the
        /// record points at now.
        /// </summary>
        protected bool TableFoundChanged(PatientCP_HealthConcernHistory record, string tableName, Guid tableId)
        {
            Guid current;
            switch (tableName)
            {
                case "ListCP_HealthConcern":
                    current = record.CP_HealthConcernUid;
                    break;
                case "ListDisease":
                    current = record.DiseaseUid;
                    break;
                case "ListAnswer":
                    current = record.AnswerUid;
                    break;
                case "ListQuestion":
                    current = record.QuestionUid;
                    break;
                default:
                    current = Guid.Empty;
                    break;
            }
            return current != tableId;
        }

        /// <summary>
        /// Creates a new care plan row in the context from the item, created now by the user.
        /// </summary>
        protected PatientCP_CarePlan CreateCarePlan(CarePlanListItemDto carePlanItem, ObjectContext objectContext, Guid userUid)
        {
            PatientCP_CarePlan carePlan = new PatientCP_CarePlanFactory(objectContext).CreateObject(Guid.NewGuid());
            carePlan.PatientUid = carePlanItem.PatientUid;
            carePlan.Name = carePlanItem.Name;
            carePlan.Notes = carePlanItem.Notes;
            carePlan.VisitUid = carePlanItem.VisitId;
            carePlan.CreatedDate = DateTime.Now;
            carePlan.LastModifiedByUid = userUid;
            return carePlan;
        }
    }
}
