using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListTimeType : EntityObject
    {
        public Guid ListTimeTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListTimeType TimeType { get { return GetRelatedObject<ListTimeType>("TimeTypeUid"); } set { SetRelatedObject("TimeTypeUid", value); } }
    }
}
