/*
 * Maps an appointment queue entry as an EntityObject: the appointment and its patient, visit and
 * language keys, date of birth, collection and eligibility state, and the derived check-in and
 * discharge times. A factory creates and loads these entries in a given ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class AppointmentQueueDetail : EntityObject
    {
        /// <summary>
        /// Resolves the Appointment through the AppointmentUid column, the same key the
        /// AppointmentUid property reads; assigning an appointment here writes that key.
        /// </summary>
        public Appointment Appointment { get { return GetRelatedObject<Appointment>("AppointmentUid"); } set { SetRelatedObject("AppointmentUid", value); } }
        public Guid AppointmentUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Reads CollectionAlerted as bool?, so null can be written and comes back when no value is
        /// stored.
        /// </summary>
        public bool? CollectionAlertedNull { get { return GetValue<bool?>("CollectionAlerted"); } set { SetValue(value, "CollectionAlerted"); } }
        public Guid CollectionStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime DateOfBirth { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime? DerivedCheckedInDateTimeNull { get { return GetValue<DateTime?>("DerivedCheckedInDateTime"); } set { SetValue(value, "DerivedCheckedInDateTime"); } }
        public DateTime? DerivedDischargedDateTimeNull { get { return GetValue<DateTime?>("DerivedDischargedDateTime"); } set { SetValue(value, "DerivedDischargedDateTime"); } }
        /// <summary>
        /// EligibilityStatus is exposed only through this nullable int.
        /// </summary>
        public int? EligibilityStatusNull { get { return GetValue<int?>("EligibilityStatus"); } set { SetValue(value, "EligibilityStatus"); } }
        public string LanguageName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid LanguageUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class AppointmentQueueDetailFactory : ObjectFactory<AppointmentQueueDetail>
    {
        public AppointmentQueueDetailFactory(ObjectContext context) : base(context) { }
    }
}
