/*
 * Stores one patient care plan: name, notes, creation and inactive dates, a delete flag and the
 * last modifier, tied to a patient and visit. Its care team entries are reached through
 * PatientCP_CarePlanUid. PatientCP_CarePlanFactory creates and finds plans within an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PatientCP_CarePlan : EntityObject
    {
        public Guid PatientCP_CarePlanUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime CreatedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime InactiveDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// IsDelete is a flag kept on the row; this class removes nothing when it is set.
        /// </summary>
        public bool IsDelete { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Patient is resolved and set through PatientUid, so the two properties describe one link.
        /// </summary>
        public Patient Patient { get { return GetRelatedObject<Patient>("PatientUid"); } set { SetRelatedObject("PatientUid", value); } }
        /// <summary>
        /// Team entries whose PatientCP_CarePlanUid equals this plan's key.
        /// </summary>
        public IEntityObjectList<PatientCP_CareTeam> PatientCP_CareTeamPatientCP_CarePlan { get { return GetRelatedObjects<PatientCP_CareTeam>("PatientCP_CarePlanUid"); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class PatientCP_CarePlanFactory : ObjectFactory<PatientCP_CarePlan>
    {
        public PatientCP_CarePlanFactory(ObjectContext context) : base(context) { }
    }
}
