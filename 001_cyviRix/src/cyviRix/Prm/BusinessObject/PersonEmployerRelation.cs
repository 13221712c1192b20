using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PersonEmployerRelation : EntityObject
    {
        public Guid PersonEmployerRelationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
