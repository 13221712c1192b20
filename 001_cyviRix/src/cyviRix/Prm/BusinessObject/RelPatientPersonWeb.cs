using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelPatientPersonWeb : EntityObject
    {
        public Guid PersonContactUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class RelPatientPersonWebFactory : ObjectFactory<RelPatientPersonWeb>
    {
        public RelPatientPersonWebFactory(ObjectContext context) : base(context) { }
    }
}
