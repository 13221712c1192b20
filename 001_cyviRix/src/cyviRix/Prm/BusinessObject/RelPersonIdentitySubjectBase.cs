using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class RelPersonIdentitySubjectBase : EntityObject
    {
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Types Type { get { return GetRelatedObject<Types>("TypeUid"); } set { SetRelatedObject("TypeUid", value); } }
    }
}
