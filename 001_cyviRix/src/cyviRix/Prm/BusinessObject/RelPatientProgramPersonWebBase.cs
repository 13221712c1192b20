/*
 * Abstract base linking a person to a patient program, with its own Guid key, a last-modified date
 * and an Active or Inactive state. Person loads the Person named by PersonUid.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class RelPatientProgramPersonWebBase : EntityObject
    {
        public Inactives Inactive { get { return GetValue<Inactives>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid PatientProgramUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid RelPatientProgramPersonWebUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Active is 0 and Inactive is 1, both set explicitly.
        /// </summary>
        public enum Inactives { Active = 0, Inactive = 1 }
        public Person Person { get { return GetRelatedObject<Person>("PersonUid"); } set { SetRelatedObject("PersonUid", value); } }
    }
}
