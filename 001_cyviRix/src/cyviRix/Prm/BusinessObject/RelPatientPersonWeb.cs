/*
 * Links a patient, a person and a person contact, with an IgnoreAge flag, a last-modified date and
 * a four-value Inactive state. A factory bound to an ObjectContext builds these rows.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelPatientPersonWeb : EntityObject
    {
        public bool IgnoreAge { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Inactives Inactive { get { return GetValue<Inactives>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PersonContactUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// The numbers are set explicitly (ActiveIsPortal 0, Inactive 1, PatientIsAdult 2, N 3), so
        /// reordering the names does not change the values.
        /// </summary>
        public enum Inactives { ActiveIsPortal = 0, Inactive = 1, PatientIsAdult = 2, N = 3 }
        /// <summary>The patient's person (PatientUid holds the patient's PersonUid).</summary>
        public Person Patient { get { return GetRelatedObject<Person>("PatientUid"); } set { SetRelatedObject("PatientUid", value); } }
    }

    public class RelPatientPersonWebFactory : ObjectFactory<RelPatientPersonWeb>
    {
        public RelPatientPersonWebFactory(ObjectContext context) : base(context) { }
    }
}
