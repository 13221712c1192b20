/*
 * Exposes one care-plan intervention history row as typed properties, each reading and writing its
 * own column through EntityObject's GetValue and SetValue. The PatientCP_CarePlan link is resolved
 * from the PatientCP_CarePlanUid column. No property checks or derives anything, so GroupingUid,
 * IsCurrentHistoryRow and the dates stay consistent only if callers keep them so. The factory only
 * hands its ObjectContext to ObjectFactory.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PatientCP_InterventionHistory : EntityObject
    {
        public Guid PatientCP_InterventionHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime ActiveDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime CompletedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// The time frame is kept as a string column: the setter stores TimeFrame.XmlOf(value), and
        /// the getter rebuilds a TimeFrame from that string with TimeFrame.Of, passing this entity
        /// as well.
        /// </summary>
        public TimeFrame CompletedTimeFrame { get { return TimeFrame.Of(this, GetValue<string>()); } set { SetValue(TimeFrame.XmlOf(value)); } }
        public string Description { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid GroupingUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime? InactiveDate { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public bool IsCurrentHistoryRow { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsDelete { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public PatientCP_CarePlan PatientCP_CarePlan { get { return GetRelatedObject<PatientCP_CarePlan>("PatientCP_CarePlanUid"); } set { SetRelatedObject("PatientCP_CarePlanUid", value); } }
        public Guid PatientCP_CarePlanUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class PatientCP_InterventionHistoryFactory : ObjectFactory<PatientCP_InterventionHistory>
    {
        public PatientCP_InterventionHistoryFactory(ObjectContext context) : base(context) { }
    }
}
