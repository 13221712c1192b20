using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class RelPatientProgramPersonWebBase : EntityObject
    {
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid PatientProgramUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid RelPatientProgramPersonWebUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Inactives Inactive { get { return GetRelatedObject<Inactives>("InactiveUid"); } set { SetRelatedObject("InactiveUid", value); } }
        public Person Person { get { return GetRelatedObject<Person>("PersonUid"); } set { SetRelatedObject("PersonUid", value); } }
    }
}
