/*
 * Holds a referral made under a patient-provider relationship, with its appointment date, notes,
 * tracking status and visit, each stored as a named value on the entity base.
 * PatientProviderRelationship, ReferralTrackingStatus and Visit are reached through Guid keys
 * stored in the matching Uid fields, and
 * PatientProviderRelationship.PatientReferralPatientProviderRelationship lists these rows from the
 * other end.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PatientReferral : EntityObject
    {
        public Guid PatientReferralUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime AppointmentDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// Names AppointmentDate explicitly so it shares that stored value, exposing it as a
        /// nullable DateTime.
        /// </summary>
        public DateTime? AppointmentDateNull { get { return GetValue<DateTime?>("AppointmentDate"); } set { SetValue(value, "AppointmentDate"); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public PatientProviderRelationship PatientProviderRelationship { get { return GetRelatedObject<PatientProviderRelationship>("PatientProviderRelationshipUid"); } set { SetRelatedObject("PatientProviderRelationshipUid", value); } }
        public Guid PatientProviderRelationshipUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListReferralTrackingStatus ReferralTrackingStatus { get { return GetRelatedObject<ListReferralTrackingStatus>("ReferralTrackingStatusUid"); } set { SetRelatedObject("ReferralTrackingStatusUid", value); } }
        public Guid ReferralTrackingStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Visit Visit { get { return GetRelatedObject<Visit>("VisitUid"); } set { SetRelatedObject("VisitUid", value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class PatientReferralFactory : ObjectFactory<PatientReferral>
    {
        /// <summary>
        /// Adds nothing beyond passing the context to its base factory.
        /// </summary>
        public PatientReferralFactory(ObjectContext context) : base(context) { }
    }
}
