using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListMessageStatus : EntityObject
    {
        public Guid ListMessageStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
