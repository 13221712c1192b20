using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class RelPatientProgramPersonWebBase : EntityObject
    {
        public int Inactive { get { return GetValue<int>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid PatientProgramUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid RelPatientProgramPersonWebUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public enum Inactives { Inactive = 0 }
        public Person Person { get { return GetRelatedObject<Person>("PersonUid"); } set { SetRelatedObject("PersonUid", value); } }
    }
}
