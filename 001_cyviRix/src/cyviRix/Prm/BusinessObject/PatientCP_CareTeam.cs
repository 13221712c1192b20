/*
 * Stores one member of a care plan's team, linked to its plan and to a person. The member may also
 * carry a contact, provider or user key, plus notes and the last modifier.
 * PatientCP_CareTeamFactory creates and finds members.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PatientCP_CareTeam : EntityObject
    {
        public Guid PatientCP_CareTeamUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Resolved and set through PatientCP_CarePlanUid, the same link the plan's team list reads
        /// from the other side.
        /// </summary>
        public PatientCP_CarePlan PatientCP_CarePlan { get { return GetRelatedObject<PatientCP_CarePlan>("PatientCP_CarePlanUid"); } set { SetRelatedObject("PatientCP_CarePlanUid", value); } }
        public Guid PatientCP_CarePlanUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Person Person { get { return GetRelatedObject<Person>("PersonUid"); } set { SetRelatedObject("PersonUid", value); } }
        /// <summary>
        /// These three keys are nullable, so a member may have any, all or none of them set.
        /// </summary>
        public Guid? PersonContactUid { get { return GetValue<Guid?>(); } set { SetValue(value); } }
        public Guid? ProviderUid { get { return GetValue<Guid?>(); } set { SetValue(value); } }
        public Guid? UserUid { get { return GetValue<Guid?>(); } set { SetValue(value); } }
    }

    public class PatientCP_CareTeamFactory : ObjectFactory<PatientCP_CareTeam>
    {
        public PatientCP_CareTeamFactory(ObjectContext context) : base(context) { }
    }
}
